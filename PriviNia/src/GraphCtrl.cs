/*
 * Hosts a Direct3D view of a graph inside a Windows Forms control. The first Paint builds the
 * device block, graph, data extents, camera and axes. After that, paints, the one-shot render
 * timer and mouse moves draw frames in a fixed order: BeginFrame, DrawFeatures, the graph's
 * decorations, then EndFrame. The wheel, arrow-key and drag handlers move the camera only while
 * navigation is on; an active Selection or Distance tool takes the mouse instead. The shared
 * isRendering flag keeps frames from nesting. The view methods place the eye from the extents'
 * centre, faces and diagonal.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.VisualC;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Numerics;
using Direct3D;

namespace PriviNia
{
    /// <summary>
    /// A Graph onscreen control.
    /// </summary>
    public sealed partial class GraphCtrl : UserControl
    {
        /// <summary>
        /// Only the designer parts are set up here. The device, graph, extents and camera wait for
        /// the first Paint, so members that read them return early, false or null until then.
        /// </summary>
        public GraphCtrl(): base()
        {
            this.InitializeComponent();
            // AllPaintingInWmPaint takes the DesignMode value at construction. Turning Opaque off
            // lets the base class paint the background before the Paint handler runs.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, base.DesignMode);
            this.SetStyle(ControlStyles.Opaque, false);
        }

        /// <summary>
        /// Native block holding the device's NativePointer. HandlePaint allocates and fills it,
        /// Device reads it, and ReleaseGraph frees it and sets it back to null.
        /// </summary>
        unsafe internal NativeDevice* DeviceHandle;

        unsafe internal NativeRenderState* RenderStateHandle;

        unsafe internal NativeVertexBuffer* VertexBufferHandle;

        unsafe internal NativeIndexBuffer* IndexBufferHandle;

        unsafe internal NativeTexture* TextureHandle;
        unsafe internal NativeShader* ShaderHandle;

        unsafe internal NativeSurface* SurfaceHandle;

        /// <summary>
        /// Stays null until the first paint. Every handler that reads DeviceHandle tests this field
        /// first, so a non-null graph also means the device block exists.
        /// </summary>
        private Graph graph = null;

        unsafe private NativeGraph* nativeGraph;

        /// <summary>
        /// Built on the first paint from featureSets and features. While it is null, GetExtents
        /// returns false and ResetView and the View methods do nothing.
        /// </summary>
        DataExtents dataExtents;

        private LookAt lookAt = new LookAt();

        /// <summary>
        /// Read on every BeginFrame to set the device light, so a change shows on the next frame
        /// drawn.
        /// </summary>
        private Light light = new Light();

        /// <summary>
        /// Created on the first paint with the eye above the data, at ZMax plus the diagonal. Its
        /// view, projection and world matrices go to the device in BeginFrame.
        /// </summary>
        private Camera camera;

        private Axes3d axes3d;

        private Axis2d axis2d;

        /// <summary>
        /// Shared by RunUpdate, OnTimerTick and HandleMouseMove, so no frame starts while another
        /// is between BeginFrame and EndFrame. The wheel handler also ignores input while it is
        /// set.
        /// </summary>
        private bool isRendering = false;

        /// <summary>
        /// At most one selection is live. BeginSelection replaces it. The wheel handler clears it
        /// when it is defined, and any previewed key clears it; both then turn navigation back on.
        /// </summary>
        private Selection selection = null;

        /// <summary>
        /// Distance tool, replaced by BeginDistance. While it is set and no selection exists, mouse
        /// presses start no drag and MouseUp goes to it.
        /// </summary>
        private Distance distance = null;

        private FeatureSets featureSets = new FeatureSets();

        private Features features = new Features();

        /// <summary>
        /// Off at start and after BeginSelection or BeginDistance. It gates the wheel, the arrow
        /// keys and mouse drags.
        /// </summary>
        private bool navigationEnabled = false;

        /// <summary>
        /// Last mouse position during a drag. HandleMouseMove takes the deltas from it, then moves
        /// it to the current point.
        /// </summary>
        private Point mousePoint;

        /// <summary>
        /// Key held down, reset to None on any key up. The wheel handler reads X, Y or Z here to
        /// move along that axis instead of zooming.
        /// </summary>
        private Keys pressedKey;

        /// <summary>
        /// True only while a left- or right-button drag begun under navigation is under way. Every
        /// mouse up clears it.
        /// </summary>
        private bool mouseDragging = false;

        private bool leftButtonDown;

        private bool rightButtonDown;

        // The projection type at the last frame begin; the next frame raises ProjectionTypeChanged on a change.
        private ProjectionType appliedProjection;

        /// <summary>
        /// Raised near the end of full frames, from RunUpdate and the timer. Frames drawn during
        /// mouse moves raise DrawPreview instead. Both fire after the overlays and before EndScene.
        /// </summary>
        internal event DrawPresentationDelegate DrawPresentation;

        internal event DrawPreviewDelegate DrawPreview;

        /// <summary>
        /// Raised from BeginFrame, so a listener hears of a projection change only when the next
        /// frame begins.
        /// </summary>
        internal event ProjectionTypeChangedDelegate ProjectionTypeChanged;

        /// <summary>
        /// Raised from HandleMouseUp when the selection reports a finished gesture that left
        /// something defined; SelectionUndefined covers the gesture that defined nothing.
        /// </summary>
        internal event SelectionDefinedDelegate SelectionDefined;

        internal event SelectionUndefinedDelegate SelectionUndefined;

        /// <summary>
        /// Gets 3-D data extents of viewport objects.
        /// </summary>
        /// <returns>True for success; else False.</returns>
        /// <param name="minX">Get viewing field left.</param>
        /// <param name="minY">Get viewing field bottom.</param>
        /// <param name="minZ">Get viewing field near.</param>
        /// <param name="maxX">Get viewing field right.</param>
        /// <param name="maxY">Get viewing field top.</param>
        /// <param name="maxZ">Get viewing field far.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool GetExtents(out double minX, out double minY, out double minZ, out double maxX, out double maxY, out double maxZ)
        {
            // The outputs are zeroed first, so a caller that ignores a false result still reads
            // zeros.
            minX = 0.0; minY = 0.0; minZ = 0.0; maxX = 0.0; maxY = 0.0; maxZ = 0.0;

            DataExtents de = dataExtents;
            // dataExtents is null before the first paint, so the call fails until the control has
            // painted once.
            if (de == null)
            {
                return false;
            }
            minX = de.XMin;
            minY = de.YMin;
            minZ = dataExtents.ZMin;

            maxX = dataExtents.XMax;
            maxY = dataExtents.YMax;
            maxZ = dataExtents.ZMax;

            return true;
        }

        internal unsafe DeviceInfo* Device
        {
            get
            {
                // Null before the first paint and after ReleaseGraph. Otherwise the native pointer
                // stored in the block is reinterpreted as the device info that BeginFrame and
                // EndFrame wrap.
                if (DeviceHandle == null)
                {
                    return null;
                }
                return (DeviceInfo*)DeviceHandle[0].NativePointer;
                
            }
        }

        /// <summary>
        /// Draws the feature sets and features of the graph.
        /// </summary>
        private void DrawFeatures([MarshalAs(UnmanagedType.U1)] bool selectedOnly)
        {
            Graph graph1 = graph;
            // Sets are drawn before single features. The selectedOnly flag passes straight to
            // both, and nothing is drawn while the graph reports device-lost mode.
            if (graph1 != null)
            {
                // Features are drawn only outside device-lost mode.
                if (!graph1.InDeviceLostMode())
                {
                    featureSets.DrawAll(selectedOnly, graph);
                    features.Draw(selectedOnly, graph);
                }
            }
        }

        /// <summary>
        /// displays message box for the specified error.
        /// </summary>
        /// <param name="prompt">Error Message.</param>
        /// <param name="hr">Error Code.</param>
        private void ShowErrorMessage(string prompt, int hr)
        {
            // Each code listed below is shown by name after ", hr = ". Any other code falls
            // through to the hex format after the switch.
            switch (hr)
            {
                case -2147467259:
                    MessageBox.Show(prompt + ", hr = E_FAIL");
                    return;

                case -2147024882:
                    MessageBox.Show(prompt + ", hr = E_OUTOFMEMORY");
                    return;

                case -2005532292:
                    MessageBox.Show(prompt + ", hr = D3DERR_OUTOFVIDEOMEMORY");
                    return;

                case -2005532132:
                    MessageBox.Show(prompt + ", hr = D3DERR_WASSTILLDRAWING");
                    return;

                case -2005530600:
                    MessageBox.Show(prompt + ", hr = D3DERR_WRONGTEXTUREFORMAT");
                    return;

                // A zero result still opens a message box, and so do the positive codes below; the
                // method shows every code it is given.
                case 0:
                    MessageBox.Show(prompt + ", hr = D3D_OK");
                    return;

                case -2005530595:
                    MessageBox.Show(prompt + ", hr = D3DERR_TOOMANYOPERATIONS");
                    return;

                case -2005530594:
                    MessageBox.Show(prompt + ", hr = D3DERR_CONFLICTINGTEXTUREFILTER");
                    return;

                case -2005530591:
                    MessageBox.Show(prompt + ", hr = D3DERR_CONFLICTINGRENDERSTATE");
                    return;

                case -2005530586:
                    MessageBox.Show(prompt + ", hr = D3DERR_CONFLICTINGTEXTUREPALETTE");
                    return;

                case -2005530585:
                    MessageBox.Show(prompt + ", hr = D3DERR_DRIVERINTERNALERROR");
                    return;

                case -2005530522:
                    MessageBox.Show(prompt + ", hr = D3DERR_NOTFOUND");
                    return;

                case -2005530521:
                    MessageBox.Show(prompt + ", hr = D3DERR_MOREDATA");
                    return;

                case -2005530520:
                    MessageBox.Show(prompt + ", hr = D3DERR_DEVICELOST");
                    return;

                case -2005530518:
                    MessageBox.Show(prompt + ", hr = D3DERR_NOTAVAILABLE");
                    return;

                case -2005530517:
                    MessageBox.Show(prompt + ", hr = D3DERR_INVALIDDEVICE");
                    return;

                case -2005530516:
                    MessageBox.Show(prompt + ", hr = D3DERR_INVALIDCALL");
                    return;

                case -2005530515:
                    MessageBox.Show(prompt + ", hr = D3DERR_DRIVERINVALIDCALL");
                    return;

                case -2005530512:
                    MessageBox.Show(prompt + ", hr = D3DERR_DEVICEREMOVED");
                    return;

                case -2005530508:
                    MessageBox.Show(prompt + ", hr = D3DERR_DEVICEHUNG");
                    return;

                case -2005530501:
                    MessageBox.Show(prompt + ", hr = D3DERR_UNSUPPORTEDOVERLAY");
                    return;

                case -2005530500:
                    MessageBox.Show(prompt + ", hr = D3DERR_UNSUPPORTEDOVERLAYFORMAT");
                    return;

                case -2005530499:
                    MessageBox.Show(prompt + ", hr = D3DERR_CANNOTPROTECTCONTENT");
                    return;

                case -2005530498:
                    MessageBox.Show(prompt + ", hr = D3DERR_UNSUPPORTEDCRYPTO");
                    return;

                case -2005530492:
                    MessageBox.Show(prompt + ", hr = D3DERR_PRESENT_STATISTICS_DISJOINT");
                    return;

                case 141953135:
                    MessageBox.Show(prompt + ", hr = D3DOK_NOAUTOGEN");
                    return;

                case 141953141:
                    MessageBox.Show(prompt + ", hr = S_NOT_RESIDENT");
                    return;

                case 141953142:
                    MessageBox.Show(prompt + ", hr = S_RESIDENT_IN_SHARED_MEMORY");
                    return;

                case 141953143:
                    MessageBox.Show(prompt + ", hr = S_PRESENT_MODE_CHANGED");
                    return;

                case 141953144:
                    MessageBox.Show(prompt + ", hr = S_PRESENT_OCCLUDED");
                    return;

            }
            // An unlisted code prints as lower-case hex with no prefix, after a space instead of a
            // comma. A negative int formats as its 32-bit two's complement, so hr = -1 shows
            // "prompt hr = ffffffff".
            string text1 = string.Format("{0:x}", hr);
            MessageBox.Show(prompt + " hr = " + text1);
        }

        /// <summary>
        /// Set Viewport Dimensions.
        /// </summary>
        internal unsafe void SyncCameraSize()
        {
            // This reads DeviceHandle without a null check, so it runs only once the device has
            // been created; the same holds for every handler that tests DeviceHandle->NativePointer.
            if (graph != null && DeviceHandle->NativePointer != 0)
            {
                // Width and height come from the client area, which excludes borders.
                // ApplyProjection then rebuilds the projection so its aspect matches the new size.
                camera.Width = this.ClientRectangle.Width;
                camera.Height = base.ClientRectangle.Height;
                camera.ApplyProjection();
            }
        }

        // LookAtベクトルに対して、ユーザー・カメラの座標をスフェリカルに変更します。
        /// <summary>
        /// Moves user's camera to Spherical Coordinates specified in LookAt vector.
        /// </summary>
        /// <param name="X">New position in X.</param>
        /// <param name="Y">New position in Y.</param>
        /// <param name="Z">New position in Z.</param>
        /// <param name="Vx">Up Direction Vector X.</param>
        /// <param name="Vy">Up Direction Vector Y.</param>
        /// <param name="Vz">Up Direction Vector Z.</param>
        /// <param name="XY">new rotation in X,Y-Plane.</param>
        /// <param name="ZX">new rotation in X,Z-Plane.</param>
        /// <param name="Dist">Distance between user's camera and LookAt point.</param>
        internal unsafe void UpdateCameraView(double X, double Y, double Z, float Vx, float Vy, float Vz, float XY, float ZX, float Dist)
        {
            if (graph != null)
            {
                Camera cm = camera;
                if (cm != null)
                {
                    // Elevation is clamped to [-90, 90] degrees, so the eye never passes over a
                    // pole; for example, ZX = 120 is treated as 90.
                    if (ZX < -90)
					{
						ZX = -90F;
					}
					else if (ZX > 90)
					{
						ZX = 90F;
					}
                    // A zero or negative distance leaves the camera and its up vector unchanged.
                    // The up vector is written as three floats at byte offsets 0, 4 and 8.
                    if (Dist > 0)
                    {
                        *((float*)cm.UpVectorPtr()) = (Vx);
                        *((float*)((byte*)cm.UpVectorPtr() + 4)) = (Vy);
                        *((float*)((byte*)cm.UpVectorPtr() + 8)) = (Vz);
                        // The height above Z is Dist·sin(ZX) and the horizontal radius is
                        // Dist·cos(ZX). XY is shifted by 180 and turned into 90 − (XY + 180)
                        // before the radius is split into X and Y parts. Example: target (0,0,0),
                        // XY = 0, ZX = 0, Dist = 10 gives a2 = −90°, so u1 = 0 and v3 = −10. The
                        // eye lands at (0,−10,0), on the −Y side of the target.
                        double a1 = ZX * System.Math.PI / 180;
                        float v1 = (float)System.Math.Sin(a1);
                        float v2 = v1 * Dist;
                        v1 = (float)System.Math.Cos(a1);
                        float _cos1 = v1 * Dist;
                        float sp1 = XY + 180;
                        float _sp1 = 90 - sp1;
                        double a2 = _sp1 * System.Math.PI / 180;
                        v1 = (float)System.Math.Cos(a2);
                        float u1 = v1 * _cos1;
                        v1 = (float)System.Math.Sin(a2);
                        double v3 = v1 * _cos1 + Y;
                        // SetView takes the eye first, then the target. The target is the passed
                        // point, so the camera always faces it.
                        camera.SetView(u1 + X, v3, v2 + Z, X, Y, Z);
                    }
                }
            }
        }

        // LookAt ベクトルに対して、ユーザー・カメラの座標を直交座標系に変更します。
        /// <summary>
        /// Moves user's camera to Rectangular Coordinates specified in LookAt vector.
        /// </summary>
        /// <returns>True for success; else False.</returns>
        /// <param name="X">Gets X used.</param>
        /// <param name="Y">Gets Y used.</param>
        /// <param name="Z">Gets Z used.</param>
        /// <param name="Vx">Gets Up Direction Vector X.</param>
        /// <param name="Vy">Gets Up Direction Vector Y.</param>
        /// <param name="Vz">Gets Up Direction Vector Z.</param>
        /// <param name="XY">Gets new rotation in X,Y-Plane.</param>
        /// <param name="ZX">Gets new rotation in X,Z-Plane.</param>
        /// <param name="Dist">Gets Distance.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe bool GetCameraView(out double X, out double Y, out double Z, out float Vx, out float Vy, out float Vz, out float XY, out float ZX, out float Dist)
        {
            double w1;
            double _X;
            double _a;
            double _b;
            double _c;
            double _y;

            // The target point becomes the X, Y, Z outputs. The eye is read separately and used
            // only for the offsets below.
            camera.GetLookAt(out _X, out _y, out w1);

            double _z;
            double _x;
            double _w2;
            camera.GetEye(out _w2, out _x, out _z);

            // The up vector is read from byte offsets 0, 4 and 8 of the block UpVectorPtr returns,
            // the same layout the setters write.
            NativeViewMatrix* upVector = camera.UpVectorPtr();
            Vx = *((float*)upVector);
            Vy = *((float*)((byte*)camera.UpVectorPtr() + 4));
            Vz = *((float*)((byte*)camera.UpVectorPtr() + 8));

            X = _X;
            Y = _y;
            Z = w1;
            // The radius is the camera's Range, not the measured eye-to-target distance, and the
            // elevation below divides by it.
            Dist = camera.Range;

            XY = 0;
            ZX = 0;
            

            if (camera != null)
            {
                _a = _w2 - X;
                _b = _x - Y;
                _c = _z - Z;

                if (Dist > 0)
                {
                    // Elevation is asin(dz / Range) in degrees. If |dz| exceeds Range, Asin
                    // returns NaN, and ZX falls back to +90 or −90 by the sign of dz.
                    double _f5 = System.Math.Asin(_c / Dist)*180 / System.Math.PI;
                    float _f4 = ZX = (float)_f5;
                    if (float.IsNaN(_f4))
                    {
                        float _f3 = _c <= 0 ? -90 : 90;
                        ZX = _f3;
                    }

                    double b = System.Math.Cos(ZX * System.Math.PI / 180);

                    // With the eye straight above or below the target (dx = dy = 0), the heading
                    // stays −90, which the mapping below turns into XY = 0.
                    float _f2 = XY = -90;

                    if ((_a != 0) || (_b != 0))
                    {
                        double _f1 = System.Math.Atan2(_b, _a)*180 / System.Math.PI;
                        float _f0 = XY = (float)_f1;
                    }

                    // This reverses the mapping in UpdateCameraView. Example: eye (0,−10,0),
                    // target at the origin, Range 10. Then dz = 0 gives ZX = 0, atan2(−10, 0) =
                    // −90°, 90 − (−90) = 180 and XY = 180 − 180 = 0. UpdateCameraView turns that
                    // back into the same eye.
                    double _v0 = 90 - XY;

                    XY = (float)_v0 - 180;
                    return true;
                }
                // False when Range ≤ 0. The target, up vector and Dist outputs are already filled,
                // and XY and ZX are 0.
                return false;
            }
            return false;
        }

        // ビューの向きを変更します.
        /// <summary>
        /// Resets the camera of viewport objects for the current view orientation.
        /// </summary>
        internal unsafe void ResetView()
        {
            // Needs a painted control and extents; before the first paint it does nothing, not
            // even Focus.
            if ((graph != null && DeviceHandle->NativePointer != 0) && dataExtents != null)
            {
                int num1;
                if (camera.Projection == ProjectionType.TwoD_Orthographic)
                {
                    // num1 is 0 only for 2-D orthographic. Every other projection takes the
                    // oblique view below.
                    num1 = 0;
                }
                else
                {
                    num1 = 1;
                }
                if (num1 != 0)
                {
                    // This branch always switches the side to Top, sets the up vector to +Y and
                    // leaves XRange and YRange as they were.
                    camera.ViewSide = ViewingSide.Top;
                    double num2 = dataExtents.CentreX;
                    // The eye is set back by half the diagonal in Y and raised by half the diagonal above the
                    // far Z extent, so the view looks at the centre from an oblique angle.
                    double num3 = dataExtents.YMin - (dataExtents.Diagonal() * 0.5);
                    // Example: centre (5,5,5), YMin 0, ZMax 10, diagonal d. The eye goes to (5,
                    // −d/2, 10 + d/2) and looks at (5,5,5).
                    double num4 = (dataExtents.Diagonal() * 0.5) + dataExtents.ZMax;
                    *((float*)camera.UpVectorPtr()) = 0f;
                    *((float*)((byte*)camera.UpVectorPtr() + 4)) = 1f;
                    *((float*)((byte*)camera.UpVectorPtr() + 8)) = 0f;
                    camera.SetView(num2, num3, num4, dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
                }
                else
                {
                    // In 2-D orthographic mode each side keeps its direction. The visible ranges
                    // get a 10% margin over the x and y ranges, and the eye is set back by the diagonal beyond the
                    // matching face of the extents.
                    switch (camera.ViewSide)
                    {
                        case ViewingSide.Right:
                            *((float*)camera.UpVectorPtr()) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 4)) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 8)) = 1f;
                            // For example, an x range of 20 becomes a visible width of 22. Each
                            // side below applies the same 10% margin before it moves the eye.
                            camera.XRange = (float)(dataExtents.XRange() * 1.1f);
                            camera.YRange = (float)(dataExtents.YRange() * 1.1f);
                            // Side views use +Z as up. Top and Bottom use +Y, because their eye
                            // lies along the Z axis.
                            camera.SetView(dataExtents.Diagonal() + dataExtents.XMax, dataExtents.CentreY, dataExtents.CentreZ, dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
                            break;

                        case ViewingSide.Left:
                            *((float*)camera.UpVectorPtr()) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 4)) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 8)) = 1f;
                            camera.XRange = (float)(dataExtents.XRange() * 1.1f);
                            camera.YRange = (float)(dataExtents.YRange() * 1.1f);
                            camera.SetView(dataExtents.XMin - dataExtents.Diagonal(), dataExtents.CentreY, dataExtents.CentreZ, dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
                            break;

                        case ViewingSide.Front:
                            *((float*)camera.UpVectorPtr()) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 4)) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 8)) = 1f;
                            camera.XRange = (float)(dataExtents.XRange() * 1.1f);
                            camera.YRange = (float)(dataExtents.YRange() * 1.1f);
                            camera.SetView(dataExtents.CentreX, dataExtents.YMin - dataExtents.Diagonal(), dataExtents.CentreZ, dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
                            break;

                        case ViewingSide.Back:
                            *((float*)camera.UpVectorPtr()) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 4)) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 8)) = 1f;
                            camera.XRange = (float)(dataExtents.XRange() * 1.1f);
                            camera.YRange = (float)(dataExtents.YRange() * 1.1f);
                            camera.SetView(dataExtents.CentreX, dataExtents.YMax + dataExtents.Diagonal(), dataExtents.CentreZ, dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
                            break;

                        case ViewingSide.Top:
                            *((float*)camera.UpVectorPtr()) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 4)) = 1f;
                            *((float*)((byte*)camera.UpVectorPtr() + 8)) = 0f;
                            camera.XRange = (float)(dataExtents.XRange() * 1.1f);
                            camera.YRange = (float)(dataExtents.YRange() * 1.1f);
                            camera.SetView(dataExtents.CentreX, dataExtents.CentreY, dataExtents.ZMax + dataExtents.Diagonal(), dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
                            break;

                        case ViewingSide.Bottom:
                            *((float*)camera.UpVectorPtr()) = 0f;
                            *((float*)((byte*)camera.UpVectorPtr() + 4)) = 1f;
                            *((float*)((byte*)camera.UpVectorPtr() + 8)) = 0f;
                            camera.XRange = (float)(dataExtents.XRange() * 1.1f);
                            camera.YRange = (float)(dataExtents.YRange() * 1.1f);
                            camera.SetView(dataExtents.CentreX, dataExtents.CentreY, dataExtents.ZMin - dataExtents.Diagonal(), dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
                            break;
                    }
                }
                // Focus runs after either branch, so the key handlers receive the next keystrokes.
                this.Focus();
            }

        }

        /// <summary>
        /// Sets the view orientation to Right Side View (X-Parallel).
        /// </summary>
        internal unsafe void ViewRight()
        {
            if ((graph != null && DeviceHandle->NativePointer != 0) && dataExtents != null)
            {
                // Unlike ResetView, each View method sets only the side, the up vector and the
                // eye. It keeps the current XRange, YRange and projection, and it does not refresh
                // or take focus.
                camera.ViewSide = ViewingSide.Right;
                *((float*)camera.UpVectorPtr()) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 4)) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 8)) = 1f;
                // Eye at XMax plus the diagonal on the +X side, level with the centre.
                camera.SetView(dataExtents.Diagonal() + dataExtents.XMax, dataExtents.CentreY, dataExtents.CentreZ, dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
            }
        }

        /// <summary>
        /// Sets the view orientation to the Left Side View (X-Parallel).
        /// </summary>
        internal unsafe void ViewLeft()
        {
            if ((graph != null && DeviceHandle->NativePointer != 0) && dataExtents != null)
            {
                camera.ViewSide = ViewingSide.Left;
                *((float*)camera.UpVectorPtr()) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 4)) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 8)) = 1f;
                // Eye at XMin minus the diagonal on the −X side.
                camera.SetView(dataExtents.XMin - dataExtents.Diagonal(), dataExtents.CentreY, dataExtents.CentreZ, dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
            }
        }

        /// <summary>
        /// Sets the view orientation to the Front View (Z-Parallel).
        /// </summary>
        internal unsafe void ViewFront()
        {
            if ((graph != null && DeviceHandle->NativePointer != 0) && dataExtents != null)
            {
                camera.ViewSide = ViewingSide.Front;
                *((float*)camera.UpVectorPtr()) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 4)) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 8)) = 1f;
                // Eye at YMin minus the diagonal on the −Y side.
                camera.SetView(dataExtents.CentreX, dataExtents.YMin - dataExtents.Diagonal(), dataExtents.CentreZ, dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
            }
        }

        /// <summary>
        /// Sets the view orientation to the Back View (Z-Parallel).
        /// </summary>
        internal unsafe void ViewBack()
        {
            if ((graph != null && DeviceHandle->NativePointer != 0) && dataExtents != null)
            {
                camera.ViewSide = ViewingSide.Back;
                *((float*)camera.UpVectorPtr()) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 4)) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 8)) = 1f;
                // Eye at YMax plus the diagonal on the +Y side.
                camera.SetView(dataExtents.CentreX, dataExtents.YMax + dataExtents.Diagonal(), dataExtents.CentreZ, dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
            }
        }

        /// <summary>
        /// Sets the view orientation to the Top View (Y-Parallel).
        /// </summary>
        internal unsafe void ViewTop()
        {
            if ((graph != null && DeviceHandle->NativePointer != 0) && dataExtents != null)
            {
                camera.ViewSide = ViewingSide.Top;
                *((float*)camera.UpVectorPtr()) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 4)) = 1f;
                *((float*)((byte*)camera.UpVectorPtr() + 8)) = 0f;
                // Eye at ZMax plus the diagonal on the +Z side, looking down with +Y as up.
                camera.SetView(dataExtents.CentreX, dataExtents.CentreY, dataExtents.ZMax + dataExtents.Diagonal(), dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
            }
        }

        /// <summary>
        /// Sets the view orientation to the Bottom View (Y-Parallel).
        /// </summary>
        internal unsafe void ViewBottom()
        {
            if ((graph != null && DeviceHandle->NativePointer != 0) && dataExtents != null)
            {
                camera.ViewSide = ViewingSide.Bottom;
                *((float*)camera.UpVectorPtr()) = 0f;
                *((float*)((byte*)camera.UpVectorPtr() + 4)) = 1f;
                *((float*)((byte*)camera.UpVectorPtr() + 8)) = 0f;
                // Eye at ZMin minus the diagonal on the −Z side, with +Y as up.
                camera.SetView(dataExtents.CentreX, dataExtents.CentreY, dataExtents.ZMin - dataExtents.Diagonal(), dataExtents.CentreX, dataExtents.CentreY, dataExtents.CentreZ);
            }
        }

        /// <summary>
        /// Gets clipboard image for viewport image.
        /// </summary>
        internal void CaptureScreenToClipboard()
        {
            if (graph != null)
            {
                // Pixels are copied from the screen, so anything covering the control at that
                // moment is captured too. A zero-sized client area makes the Bitmap constructor
                // throw, and the catch shows that failure in a message box.
                try
                {
                    // クライアントのウィンドウから画像を取る
                    Bitmap screenShot_bitmap = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                    Graphics screenShot_graphics = Graphics.FromImage(screenShot_bitmap);

                    // 画面キャプチャー
                    screenShot_graphics.CopyFromScreen(this.PointToScreen(new Point(0, 0)),
                                                          new Point(0, 0),
                                                          this.ClientRectangle.Size,
                                                          CopyPixelOperation.SourceCopy);

                    // Clipboard calls need an STA thread; any exception here, including that one,
                    // lands in the message box below.
                    Clipboard.SetImage(screenShot_bitmap);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception: ScreenCaptureToClipboard failed. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Gets Data Extents wrapper object.
        /// </summary>
        internal DataExtents DataExtentsSettings
        {
            get
            {
                // Null before the first paint, like the camera and axes getters below. LookAt and
                // Light exist from construction.
                return dataExtents;
            }
        }

        /// <summary>
        /// Gets Camera wrapper object.
        /// </summary>
        internal Camera CameraSettings
        {
            get
            {
                return camera;
            }
        }

        /// <summary>
        /// Gets 3-D Axes attributes wrapper object.
        /// </summary>
        internal Axes3d Axes3dSettings
        {
            get
            {
                return axes3d;
            }
        }

        /// <summary>
        /// Gets 2-D Axes attributes wrapper object.
        /// </summary>
        internal Axis2d Axis2dSettings
        {
            get
            {
                return axis2d;
            }
        }

        /// <summary>
        /// Gets Look At wrapper object.
        /// </summary>
        internal LookAt LookAtSettings
        {
            get
            {
                return lookAt;
            }
        }

        /// <summary>
        /// Gets Light wrapper object.
        /// </summary>
        internal Light LightSettings
        {
            get
            {
                return light;
            }
        }

        /// <summary>
        /// Renders the graph unless a render is already in progress.
        /// </summary>
        internal unsafe void RunUpdate()
        {
            // Nothing is drawn in device-lost mode, while a frame is already under way, or before
            // the first paint.
            if (((graph != null && DeviceHandle->NativePointer != 0) && !isRendering) && !graph.InDeviceLostMode())
            {
                this.isRendering = true;
                // Features and the graph are drawn only when BeginFrame(true) succeeds. EndFrame(true) is
                // paired with it, and the flag is cleared whatever EndFrame returns.
                if (!this.BeginFrame(true))
                {
                    this.isRendering = false;
                }
                else
                {
                    // Features, then decorations, then EndFrame's overlays: the later steps draw
                    // over the earlier ones.
                    this.DrawFeatures(true);
                    Graph graph1 = this.graph;
                    if (graph1 != null)
                    {
                        graph1.DrawDecorations();
                    }
                    if (!this.EndFrame(true))
                    {
                        this.isRendering = false;
                    }
                    else
                    {
                        this.isRendering = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all feature sets and features.
        /// </summary>
        internal void ClearFeatures()
        {
            // Only empties the two lists. Nothing is redrawn here, so the change shows on the next
            // frame.
            featureSets.Items.Clear();
            features.Items.Clear();
        }

        /// <summary>
        /// Gets FeatureSets.
        /// </summary>
        internal FeatureSets AllFeatureSets
        {
            get
            {
                return featureSets;
            }
        }

        /// <summary>
        /// Gets Features.
        /// </summary>
        internal Features AllFeatures
        {
            get
            {
                return features;
            }
        }

        internal bool NavigationEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return navigationEnabled;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Setting it true does not end an active selection or distance tool; those keep
                // taking the mouse first.
                navigationEnabled = value;
            }
        }

        /// <summary>
        /// Gets Selection wrapper object.
        /// </summary>
        internal Selection SelectionTool
        {
            get
            {
                return selection;
            }
        }

        // Set Selection Mode
        /// <summary>
        /// Instantiates a Selection wrapper object.
        /// </summary>
        /// <param name="mode">Gets selection mode.</param>
        internal void BeginSelection(SelectMode mode)
        {
            navigationEnabled = false;
            Selection sl = selection;
            if (sl != null)
            {
                // The old selection is cleared before disposal, so its state is reset before it is
                // released.
                sl.Clear();
                IDisposable dp = selection;
                if (dp != null)
                {
                    dp.Dispose();
                }
                selection = null;
            }
            // The earlier selection is cleared and disposed before the new one is made, so
            // only one is ever live. Navigation stays off until the selection ends.
            selection = new Selection(this);
            selection.Begin(mode);
            // The cross cursor lasts until any key up resets it to the default.
            this.Cursor = System.Windows.Forms.Cursors.Cross;
        }

        // Set Distance Measuring Mode
        /// <summary>
        /// Instantiates a Distance wrapper object.
        /// </summary>
        internal void BeginDistance()
        {
            // Unlike BeginSelection, this leaves the cursor unchanged.
            this.navigationEnabled = false;
            Distance distance1 = this.distance;
            if (distance1 != null)
            {
                distance1.End();
                IDisposable disposable1 = this.distance;
                if (disposable1 != null)
                {
                    disposable1.Dispose();
                }
                this.distance = null;
            }
            // The same replace-then-create rule holds for distance measuring, with End() closing the
            // old one.
            this.distance = new Distance(this);
            this.distance.Begin();
        }

        private unsafe void OnTimerTick(object sender, EventArgs e)
        {
            if (graph != null && DeviceHandle->NativePointer != 0)
            {
                // Stopping makes each Start give a single tick. Only HandleMouseMove starts the
                // timer again.
                if (renderTimer.Enabled)
                {
                    renderTimer.Stop();
                }

                if (!isRendering)
                {
                    // In device-lost mode, the tick waits 100 through NativeModule.Sleep and does not render.
                    if (graph.InDeviceLostMode())
                    {
                        // In this case no frame is drawn and the timer is not restarted, so the
                        // next full frame must come from a paint or another mouse move.
                        NativeModule.Sleep(100u);
                    }
                    else
                    {
                        // No processing that conflicts with the message processing is being performed now.
                        isRendering = true;
                        if (!BeginFrame(true))
                        {
                            isRendering = false;
                        }
                        else
                        {
                            DrawFeatures(true);
                            Graph graph1 = graph;
                            if (graph1 != null)
                            {
                                graph1.DrawDecorations();
                            }

                            if (!EndFrame(true))
                            {
                                isRendering = false;
                            }
                            else
                            {
                                isRendering = false;
                            }
                        }
                    }
                }
            }
        }

        private unsafe void HandleMouseWheel(object who, MouseEventArgs e)
        {
            // Wheel input is dropped while a frame renders, before the first paint, and while
            // navigation is off.
            if (((graph != null && navigationEnabled) && DeviceHandle->NativePointer != 0) && !isRendering)
            {
                int num1;
                if (camera.Projection == ProjectionType.TwoD_Orthographic)
                {
                    num1 = 0;
                }
                else
                {
                    num1 = 1;
                }
                bool flag1 = (byte)num1 != 0;

                // Select関連の操作の処理をしている場合は、終了処理をします。
                Selection sl = selection;
                // Only a defined selection is ended here; one still being drawn survives a wheel
                // turn.
                if (sl != null ? sl.Defined : false)
                {
                    selection.Clear();
                    IDisposable disposable1 = (IDisposable)selection;
                    if (disposable1 != null)
                    {
                        disposable1.Dispose();
                    }
                    selection = null;
                    navigationEnabled = true;
                    graph.ResetCursor();
                }

                if (flag1)
                {
                    // ホィールの回転した回数が 120 の倍数になるのは、画面をホィールで 1 度回すと 120 になって
                    // 来るので、その値のときのみ変更する。
                    if (System.Math.Abs(e.Delta) >= 120)
                    {
                        // Wheel turns are not accumulated, so a delta below 120 does nothing.
                        // While X, Y or Z is held, the camera moves along that axis instead of
                        // zooming.
                        Keys key1 = pressedKey;
                        switch (key1)
                        {
                            case Keys.X:
                                {
                                    float delta1 = camera.Range;
                                    // The step is Delta·Range/10000·4. With Delta = 120 and Range
                                    // = 50 that is 2.4; turning the wheel the other way gives
                                    // −2.4.
                                    camera.Move(CameraMotion.MoveX, (float)((((double)((float)e.Delta)) * ((double)delta1) / 10000.0) * 4.0));
                                    break;
                                }

                            case Keys.Y:
                                {
                                    float delta2 = camera.Range;
                                    camera.Move(CameraMotion.MoveY, (float)((((double)((float)e.Delta)) * ((double)delta2) / 10000.0) * 4.0));
                                    break;
                                }

                            case Keys.Z:
                                {
                                    float delta3 = camera.Range;
                                    camera.Move(CameraMotion.MoveZ, (float)((((double)((float)e.Delta)) * ((double)delta3) / 10000.0) * 4.0));
                                    break;
                                }

                            default:
                                {
                                    // This needs exactly Shift; Shift with Ctrl falls to zoom.
                                    if (Control.ModifierKeys == Keys.Shift)
                                    {
                                        float delta5 = -camera.Range;
                                        double delta4 = ((double)((float)e.Delta)) * delta5;
                                        // The step is −Delta·Range/1000·2. With Delta = 120 and
                                        // Range = 50 the dolly amount is −12, five times the
                                        // axis-move step. The zoom below uses the same formula.
                                        camera.Move(CameraMotion.Dolly, (float)((delta4 / 1000.0) * 2.0));
                                    }
                                    else
                                    {
                                        float delta6 = -camera.Range;
                                        camera.Move(CameraMotion.Zoom, (float)(((((double)((float)e.Delta)) * ((double)delta6) / 1000.0) * 2.0)));
                                    }

                                    break;
                                }
                        }
                        // Refresh repaints at once, which runs RunUpdate through HandlePaint.
                        this.Refresh();
                    }
                }
                else
                {
                    // ホィールの回転した回数が 120 の倍数になるのは、画面をホィールで 1 度回すと 120 になって
                    // 来るので、その値のときのみ変更する。
                    if (System.Math.Abs(e.Delta) >= 120)
                    {
                        // 画面表示をシュリンクするかストレッチさせるかは、正にホィールが回転していればシュリンクさせ、
                        // 負に回転していればストレッチさせる。
                        if (e.Delta > 0)
                        {
                            // ズーム量が 20 ％になるように、縮小率を指定しています。
                            camera.XRange = (float)((double)camera.XRange * 0.8f);
                            // A forward turn scales both ranges by 0.8, so an XRange of 100
                            // becomes 80; a backward turn scales by 1.2, so 100 becomes 120. Both
                            // visible ranges shrink or grow together, keeping their aspect.
                            camera.YRange = (float)((double)camera.YRange * 0.8f);
                        }
                        else
                        {
                            camera.XRange = (camera.XRange * 1.2f);
                            camera.YRange = (camera.YRange * 1.2f);
                        }
                        // 2-D changes take effect only after ApplyProjection rebuilds the
                        // projection from the new ranges.
                        camera.ApplyProjection();
                        this.Refresh();
                    }
                }
            }
        }

        private unsafe void HandlePreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (graph != null && DeviceHandle->NativePointer != 0)
            {
                // Select関連の操作の処理をしている場合は、終了処理をします。
                Selection sl = selection;
                // Any previewed key ends the selection, whether or not it is defined, and turns
                // navigation back on.
                if (sl != null)
                {
                    sl.Clear();
                    IDisposable disposable1 = selection;
                    if (disposable1 != null)
                    {
                        disposable1.Dispose();
                    }
                    selection = null;
                    navigationEnabled = true;
                    graph.ResetCursor();
                    this.Refresh();
                }

                // 描画モードに応じて、カメラの移動を行う。
                if (navigationEnabled)
                {
                    // Pan steps are 5% of the visible range; an XRange of 200 gives x = 10.
                    float x = (float)(((double)this.camera.XRange) / 100.0 * 5);
                    float y = (float)(((double)this.camera.YRange) / 100.0 * 5);
                    int num1;
                    if (this.camera.Projection == ProjectionType.TwoD_Orthographic)
                    {
                        num1 = 0;
                    }
                    else
                    {
                        num1 = 1;
                    }
                    // In 2-D orthographic, flag1 is false. Roll, yaw, pitch and orbit are then
                    // skipped; truck, pedestal, zoom and dolly still apply.
                    bool flag1 = (byte)num1 != 0;

                    switch (e.KeyCode)
                    {
                        // Shift trucks. Ctrl rolls and Alt yaws, both only outside 2-D. A bare
                        // arrow orbits, also only outside 2-D. Left and Right use opposite signs
                        // of the same step.
                        case Keys.Left:
                            if (e.Shift)
                            {
                                this.camera.Move(CameraMotion.Truck, -x);
                            }
                            else if (e.Control & flag1)
                            {
                                // In 2-D, Ctrl+Left fails this test and falls through to branches
                                // that do nothing, so the key only refreshes.
                                this.camera.Move(CameraMotion.Roll, 0.049999997f);
                            }
                            else if (e.Alt)
                            {
                                if (flag1)
                                {
                                    this.camera.Move(CameraMotion.Yaw, 0.049999997f);
                                }
                            }
                            else if (flag1)
                            {
                                this.camera.Move(CameraMotion.OrbitHorizontal, 0.049999997f);
                            }
                            break;

                        case Keys.Up:
                            // Shift+Ctrl is tested before Shift alone, or dolly could never be
                            // reached. Up and Down mirror each other's signs.
                            if (e.Shift & e.Control)
                            {
                                this.camera.Move(CameraMotion.Dolly, -y);
                            }
                            else if (e.Shift)
                            {
                                this.camera.Move(CameraMotion.Pedestal, y);
                            }
                            else if (e.Control)
                            {
                                this.camera.Move(CameraMotion.Zoom, -y);
                            }
                            else if (e.Alt)
                            {
                                if (flag1)
                                {
                                    this.camera.Move(CameraMotion.Pitch, -0.049999997f);
                                }
                            }
                            else if (flag1)
                            {
                                this.camera.Move(CameraMotion.OrbitVertical, -0.049999997f);
                            }
                            break;

                        case Keys.Right:
                            if (e.Shift)
                            {
                                this.camera.Move(CameraMotion.Truck, x);
                            }
                            else if (e.Control & flag1)
                            {
                                this.camera.Move(CameraMotion.Roll, -0.049999997f);
                            }
                            else if (e.Alt)
                            {
                                if (flag1)
                                {
                                    this.camera.Move(CameraMotion.Yaw, -0.049999997f);
                                }
                            }
                            else if (flag1)
                            {
                                this.camera.Move(CameraMotion.OrbitHorizontal, -0.049999997f);
                            }
                            break;

                        case Keys.Down:
                            if (e.Shift & e.Control)
                            {
                                this.camera.Move(CameraMotion.Dolly, y);
                            }
                            else if (e.Shift)
                            {
                                this.camera.Move(CameraMotion.Pedestal, -y);
                            }
                            else if (e.Control)
                            {
                                this.camera.Move(CameraMotion.Zoom, y);
                            }
                            else if (e.Alt)
                            {
                                if (flag1)
                                {
                                    this.camera.Move(CameraMotion.Pitch, 0.049999997f);
                                }
                            }
                            else if (flag1)
                            {
                                this.camera.Move(CameraMotion.OrbitVertical, 0.049999997f);
                            }
                            break;

                        case Keys.S:
                            // S only sets the cross cursor and returns without a refresh; key up
                            // resets it.
                            this.Cursor = System.Windows.Forms.Cursors.Cross;
                            return;

                        default:
                            // Any other key returns before the refresh.
                            return;
                    }
                    this.Refresh();
                }
            }
        }

        private void HandleKeyDown(object who, KeyEventArgs e)
        {
            // Only the last key down is kept, so holding two keys records the later one.
            this.pressedKey = e.KeyCode;
        }

        private void HandleKeyUp(object sender, KeyEventArgs e)
        {
            this.pressedKey = Keys.None;
            // Any key up clears the held key and undoes the cross cursor set by S or
            // BeginSelection.
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Paints the graph. Nothing else starts the control, so the first paint sets it up: the
        /// device, the data extents taken from the items added so far, the camera looking down on
        /// them, and the axes.
        /// </summary>
        private unsafe void HandlePaint(object sender, PaintEventArgs e)
        {
            if (graph == null)
            {
                Direct3DDevice dev = new Direct3DDevice(this);
                // The device block is filled before graph is set, so the guarded handlers never
                // read it unfilled.
                DeviceHandle = (NativeDevice*)NativeModule.Allocate((uint)sizeof(NativeDevice));
                DeviceHandle->NativePointer = dev.NativePointer;
                graph = new Graph(this);
                // Extents are taken from the items present at the first paint.
                dataExtents = new DataExtents(featureSets, features);
                DataExtents de = dataExtents;
                // The eye starts at (CentreX, CentreY, ZMax + diagonal) above the centre. Both
                // visible ranges get a 10% margin, so an x range of 20 gives 22.
                camera = new Camera(this, de.CentreX, de.CentreY, de.ZMax + de.Diagonal(), de.CentreX, de.CentreY, de.CentreZ, ClientSize.Width, ClientSize.Height, (float)(de.XRange() * 1.1), (float)(de.YRange() * 1.1));
                axes3d = new Axes3d(this);
                axis2d = new Axis2d(this);
                // Recording the projection now keeps the first BeginFrame from raising
                // ProjectionTypeChanged unless the type actually changes.
                appliedProjection = camera.Projection;
                // ResetView must follow the creation of dataExtents and the device block, because
                // it needs both. SyncCameraSize then matches the client size.
                ResetView();
                SyncCameraSize();
            }
            // Every paint, including the first, renders through RunUpdate.
            RunUpdate();
        }

        private void HandleResize(object sender, EventArgs e)
        {
            // Before the first paint, graph is null and SyncCameraSize does nothing. Invalidate
            // still queues a paint.
            SyncCameraSize();
            Invalidate();
        }

        /// <summary>
        /// MouseDown: an active selection takes the press; otherwise, with navigation on, a left
        /// or right drag begins here.
        /// </summary>
        private unsafe void HandleMouseDown(object sender, MouseEventArgs e)
        {
            if (graph != null && DeviceHandle->NativePointer != 0)
            {
                // An active selection takes every press, even when navigation is off.
                if (selection != null)
                {
                    selection.MouseDown(e);
                }
                else if (distance == null && navigationEnabled)
                {
                    mousePoint = e.Location;
                    leftButtonDown = e.Button == MouseButtons.Left;
                    rightButtonDown = e.Button == MouseButtons.Right;
                    // A middle-button press records the point but starts no drag.
                    mouseDragging = leftButtonDown || rightButtonDown;
                }
            }
        }

        /// <summary>
        /// MouseMove: moves the selection's boundary, or drags the camera. A left drag orbits, 5 px
        /// as far as one arrow key (in 2-D it pans), a right drag pans by the visible range. Each
        /// move draws a preview frame, and the timer draws the full frame once the mouse rests.
        /// </summary>
        private unsafe void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (graph == null || DeviceHandle->NativePointer == 0)
            {
                return;
            }
            if (selection != null)
            {
                // A false result from the selection means no redraw and no timer restart.
                if (!selection.MouseMove(e))
                {
                    return;
                }
            }
            else if (mouseDragging)
            {
                // Deltas are taken from the last move, not from the press, so each move adds a
                // small step.
                float dx = e.X - mousePoint.X;
                float dy = e.Y - mousePoint.Y;
                mousePoint = e.Location;
                if (leftButtonDown && camera.Projection != ProjectionType.TwoD_Orthographic)
                {
                    // A left drag of 10 px to the right orbits by −0.1 horizontally; 5 px matches
                    // one arrow-key step.
                    camera.Move(CameraMotion.OrbitHorizontal, -dx * 0.01f);
                    camera.Move(CameraMotion.OrbitVertical, dy * 0.01f);
                }
                else
                {
                    // The pan is scaled so the view follows the pointer: with XRange 100 and a 200
                    // px wide client, a 10 px drag trucks by −5. In 2-D the left button also takes
                    // this branch.
                    camera.Move(CameraMotion.Truck, -dx * camera.XRange / ClientSize.Width);
                    camera.Move(CameraMotion.Pedestal, dy * camera.YRange / ClientSize.Height);
                }
            }
            else
            {
                return;
            }
            if (!isRendering)
            {
                isRendering = true;
                // The preview frame passes false, so DrawPreview fires instead of
                // DrawPresentation. If a frame is already under way, this one is skipped.
                if (BeginFrame(false))
                {
                    DrawFeatures(false);
                    graph.DrawDecorations();
                    EndFrame(false);
                }
                isRendering = false;
            }
            // Stop followed by Start restarts the interval, so the tick, and with it the full
            // frame, comes only after the mouse rests.
            renderTimer.Stop();
            renderTimer.Start();
        }

        /// <summary>
        /// MouseUp: a selection that completes raises SelectionDefined, or SelectionUndefined when
        /// it encloses nothing; an active distance takes the click as a pick. The drag ends.
        /// </summary>
        private unsafe void HandleMouseUp(object sender, MouseEventArgs e)
        {
            if (graph == null || DeviceHandle->NativePointer == 0)
            {
                return;
            }
            if (selection != null)
            {
                // Only a gesture the selection reports as finished raises an event.
                if (selection.MouseUp(e))
                {
                    if (selection.Defined)
                    {
                        SelectionDefined?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        SelectionUndefined?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            else if (distance != null)
            {
                distance.MouseUp(e);
            }
            // The drag state is cleared after every mouse up, and the refresh then draws a full
            // frame.
            mouseDragging = false;
            leftButtonDown = false;
            rightButtonDown = false;
            Refresh();
        }

        /// <summary>
        /// Begins a frame: applies the camera's projection (raising ProjectionTypeChanged when its type
        /// changed), hands the camera's matrices and the light to the device and clears the back buffer.
        /// </summary>
        private unsafe bool BeginFrame([MarshalAs(UnmanagedType.U1)] bool presentation)
        {
            Direct3DDevice device = Direct3DDevice.FromPointer((IntPtr)Device);
            // The projection is rebuilt first, so the matrices read below reflect the current
            // ranges and size.
            camera.ApplyProjection();
            if (camera.Projection != appliedProjection)
            {
                appliedProjection = camera.Projection;
                ProjectionTypeChanged?.Invoke(this, EventArgs.Empty);
            }
            // The three matrices are copied by value from the camera's native blocks each frame.
            device.View = *(Matrix4x4*)camera.ViewMatrixPtr();
            device.Projection = *(Matrix4x4*)camera.ProjMatrixPtr();
            device.World = *(Matrix4x4*)camera.WorldMatrixPtr();
            // The light shines from DirectionDeg counter-clockwise from +X, TiltDeg up from XY.
            double direction = light.DirectionDeg * Math.PI / 180.0, tilt = light.TiltDeg * Math.PI / 180.0;
            device.LightEnabled = light.Enabled;
            device.Ambient = light.Ambient;
            device.Diffuse = light.Diffuse;
            // Example: DirectionDeg 90 and TiltDeg 0 give (0,1,0), negated to (0,−1,0). TiltDeg 90
            // gives (0,0,1), negated to (0,0,−1), pointing straight down.
            device.LightDirection = -new Vector3((float)(Math.Cos(tilt) * Math.Cos(direction)), (float)(Math.Cos(tilt) * Math.Sin(direction)), (float)Math.Sin(tilt));
            // A false result makes the callers skip drawing and EndFrame; the back buffer is
            // cleared to BackColor.
            return device.BeginScene(BackColor);
        }

        /// <summary>
        /// Ends a frame: the selection and distance overlays, the caller's drawing, then the
        /// picture goes to the window.
        /// </summary>
        private unsafe bool EndFrame([MarshalAs(UnmanagedType.U1)] bool presentation)
        {
            Direct3DDevice device = Direct3DDevice.FromPointer((IntPtr)Device);
            // The selection and distance overlays draw after features and decorations, so they
            // come later in the frame.
            if (selection != null)
            {
                selection.Draw(device);
            }
            if (distance != null)
            {
                distance.Draw(device);
            }
            // The presentation flag decides which event lets listeners add their own drawing
            // before the scene closes.
            if (presentation)
            {
                DrawPresentation?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                DrawPreview?.Invoke(this, EventArgs.Empty);
            }
            device.EndScene();
            device.Present();
            // Returns true once the frame has been presented.
            return true;
        }

        /// <summary>
        /// Releases the graph. graph goes first, because the handlers test it before DeviceHandle.
        /// </summary>
        private unsafe void ReleaseGraph()
        {
            graph = null;
            // Each wrapper is disposed only if it exists. The feature lists exist from
            // construction and are disposed unconditionally.
            camera?.Dispose();
            axes3d?.Dispose();
            axis2d?.Dispose();
            selection?.Dispose();
            distance?.Dispose();
            featureSets.Dispose();
            features.Dispose();
            // The device is disposed before its native block is freed. DeviceHandle is then
            // nulled, so Device returns null and a second call skips this block.
            if (DeviceHandle != null)
            {
                Direct3DDevice.FromPointer((IntPtr)Device).Dispose();
                NativeModule.Free(DeviceHandle);
                DeviceHandle = null;
            }
        }

        /// <summary>
        /// Cleans up occupied resources and calls the base class Dispose.
        /// </summary>
        /// <param name="disposing">If True, also releases the resources held by the control
        /// (called explicitely from user code).</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Base disposal runs even if ReleaseGraph() throws.
                    this.ReleaseGraph();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Without disposing, only the base class runs, and the graph, the wrappers and the
                // device block are not released here.
                base.Dispose(false);
            }
        }
    }


}
