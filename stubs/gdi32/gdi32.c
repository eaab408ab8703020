/*
 * Stand-in for the one Windows GDI call the measurement view makes: GetDeviceCaps. Under Mono,
 * Graphics.GetHdc() hands out libgdiplus's GpGraphics pointer; this library answers from that
 * graphics: its resolution and the extent of the cairo surface it draws on (the page when
 * printing, the image in print preview). It is not Windows' gdi32.dll.
 */
typedef struct
{
	int backend;
	void *ct; /* cairo_t */
} GpGraphicsHead;

extern int GdipGetDC( void *graphics, void **hdc );
extern int GdipReleaseDC( void *graphics, void *hdc );
extern int GdipGetDpiX( void *graphics, float *dpi );
extern int GdipGetDpiY( void *graphics, float *dpi );
extern void cairo_save( void *ct );
extern void cairo_restore( void *ct );
extern void cairo_identity_matrix( void *ct );
extern void cairo_reset_clip( void *ct );
extern void cairo_clip_extents( void *ct, double *x1, double *y1, double *x2, double *y2 );
extern void *cairo_get_target( void *ct );
extern int cairo_surface_get_type( void *surface );

#define HORZRES 8
#define VERTRES 10
#define LOGPIXELSX 88
#define LOGPIXELSY 90
#define CAIRO_SURFACE_TYPE_PS 2

int GetDeviceCaps( void *hdc, int index )
{
	void *graphics = hdc;
	void *busy;
	float dpiX = 96, dpiY = 96;
	double x1, y1, x2, y2, scaleX = 1, scaleY = 1;
	void *ct = ( (GpGraphicsHead *)graphics )->ct;

	/* GetHdc left the graphics busy; free it to ask for its resolution */
	GdipReleaseDC( graphics, hdc );
	GdipGetDpiX( graphics, &dpiX );
	GdipGetDpiY( graphics, &dpiY );

	cairo_save( ct );
	cairo_identity_matrix( ct );
	cairo_reset_clip( ct );
	cairo_clip_extents( ct, &x1, &y1, &x2, &y2 );
	cairo_restore( ct );
	if ( cairo_surface_get_type( cairo_get_target( ct ) ) == CAIRO_SURFACE_TYPE_PS )
	{
		/* a PostScript surface measures in points */
		scaleX = dpiX / 72.0;
		scaleY = dpiY / 72.0;
	}
	GdipGetDC( graphics, &busy );

	switch ( index )
	{
	case HORZRES:
		return (int)( ( x2 - x1 ) * scaleX );
	case VERTRES:
		return (int)( ( y2 - y1 ) * scaleY );
	case LOGPIXELSX:
		return (int)dpiX;
	case LOGPIXELSY:
		return (int)dpiY;
	default:
		/* PHYSICALOFFSETX/Y: Mono prints from the corner of the paper */
		return 0;
	}
}
