// Stand-in for the Infragistics tab control: the members the measurement view calls, built on
// the WinForms TabControl. It is not the Infragistics library.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabs;

namespace Infragistics.Win
{
	/// <summary>
	/// Darstellung eines Elements; hier nur sein Bild
	/// </summary>
	public class Appearance
	{
		/// <summary>
		/// Only Image is held here; the Infragistics Appearance also carries colours, fonts and
		/// other display settings.
		/// </summary>
		public object Image { get; set; }
	}
}

namespace Infragistics.Win.UltraWinTabs
{
	public enum TabLayoutStyle
	{
		SingleRowSizeToFit
	}
}

namespace Infragistics.Win.UltraWinTabControl
{
	public enum ViewStyle
	{
		Office2007
	}

	public delegate void SelectedTabChangedEventHandler( object sender, SelectedTabChangedEventArgs e );

	public class SelectedTabChangedEventArgs : EventArgs
	{
		public SelectedTabChangedEventArgs( UltraTab previous, UltraTab tab )
		{
			PreviousSelectedTab = previous;
			Tab = tab;
		}

		public UltraTab PreviousSelectedTab { get; private set; }
		public UltraTab Tab { get; private set; }
	}

	/// <summary>
	/// Die Seite eines Reiters
	/// </summary>
	public class UltraTabPageControl : TabPage
	{
	}

	/// <summary>
	/// Ein Reiter; seine Steuerelemente liegen auf TabPage
	/// </summary>
	public class UltraTab
	{
		private UltraTabPageControl m_page = new UltraTabPageControl();
		private Appearance m_appearance;

		internal UltraTabControl Control { get; set; }

		public UltraTabPageControl TabPage
		{
			get { return m_page; }
		}

		public string Text
		{
			get { return m_page.Text; }
			set { m_page.Text = value; }
		}

		public string Key
		{
			get { return m_page.Name; }
			set { m_page.Name = value; }
		}

		public Appearance Appearance
		{
			get { return m_appearance; }
			set
			{
				m_appearance = value;
				ShowImage();
			}
		}

		internal void ShowImage()
		{
			Image image = ( m_appearance == null ) ? null : m_appearance.Image as Image;
			if ( Control != null && image != null )
			{
				Control.ImageList.Images.Add( image );
				m_page.ImageIndex = Control.ImageList.Images.Count - 1;
			}
		}
	}

	/// <summary>
	/// Die Reiter eines UltraTabControl
	/// </summary>
	public class UltraTabsCollection
	{
		private UltraTabControl m_control;
		private List<UltraTab> m_tabs = new List<UltraTab>();

		internal UltraTabsCollection( UltraTabControl control )
		{
			m_control = control;
		}

		public int Count
		{
			get { return m_tabs.Count; }
		}

		public UltraTab this[int iIndex]
		{
			get { return m_tabs[iIndex]; }
		}

		/// <summary>
		/// Reiter nach Schlüssel, null wenn es keinen gibt
		/// </summary>
		public UltraTab this[string strKey]
		{
			get { return m_tabs.Find( delegate( UltraTab t ) { return t.Key == strKey; } ); }
		}

		public UltraTab Add( UltraTab tab )
		{
			m_tabs.Add( tab );
			tab.Control = m_control;
			tab.ShowImage();
			m_control.TabPages.Add( tab.TabPage );
			return tab;
		}

		internal UltraTab Find( TabPage page )
		{
			return m_tabs.Find( delegate( UltraTab t ) { return t.TabPage == page; } );
		}
	}

	/// <summary>
	/// Reitersteuerung
	/// </summary>
	public class UltraTabControl : TabControl
	{
		private UltraTab m_selected;

		public event SelectedTabChangedEventHandler SelectedTabChanged;

		public UltraTabControl()
		{
			Tabs = new UltraTabsCollection( this );
			ImageList = new ImageList();
		}

		public UltraTabsCollection Tabs { get; private set; }
		/// <summary>
		/// ViewStyle and TabLayoutStyle are only stored in this stub and change nothing on screen,
		/// whereas in Infragistics they set the look of the control and how its tabs are laid out.
		/// </summary>
		public ViewStyle ViewStyle { get; set; }
		public TabLayoutStyle TabLayoutStyle { get; set; }

		public new UltraTab SelectedTab
		{
			get { return Tabs.Find( base.SelectedTab ); }
			set { base.SelectedTab = value.TabPage; }
		}

		protected override void OnSelectedIndexChanged( EventArgs e )
		{
			base.OnSelectedIndexChanged( e );
			UltraTab previous = m_selected;
			m_selected = SelectedTab;
			if ( SelectedTabChanged != null && m_selected != previous )
			{
				SelectedTabChanged( this, new SelectedTabChangedEventArgs( previous, m_selected ) );
			}
		}
	}
}
