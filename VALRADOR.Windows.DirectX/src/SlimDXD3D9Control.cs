using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;

using SlimDX;
using SlimDX.Direct3D9;

using VALRADOR.Windows.DirectX.Direct3D9;

using ResultCode = SlimDX.Direct3D9.ResultCode;

namespace VALRADOR.Windows.DirectX {

    /// <summary>
    /// A UserControl that owns a Direct3D9 device and a background thread. The thread marshals each
    /// frame onto the UI thread.
    /// </summary>
    public class SlimDXD3D9Control : UserControl {
        private delegate SlimDX.Result D3DRenderFrameDel();
        private delegate SlimDX.Result ReInitDel();

        // *** Static Direct3D Root ***
        private static Direct3D d3d = null;

        // *** Direct3D State ***
        protected SlimDX.Direct3D9.Device d3dDevice = null;
        private PresentParameters d3dpp = null;
        private int aaLevel;

        // *** Render Thread State ***
        private bool renderLoopRunning;
        private Stopwatch sw;
        private int maxFPS = 30;
        private Thread renderThread = null;
        private bool doRender = true;

        // *** Render Manager State ***
        private AutoResetEvent renderWaitEvent;
        private List<Object> animatedObjects;
        private bool animate;
        private bool allowAnimation;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Event raised after the Direct3D Device is created.
        /// </summary>
        public event EventHandler D3DDeviceCreated;
        /// <summary>
        /// Raised when the Direct3D Device is about to be disposed.
        /// </summary>
        public event EventHandler D3DDeviceDisposing;
        /// <summary>
        /// Raised after the Direct3D Device is disposed.
        /// </summary>
        public event EventHandler D3DDeviceDisposed;
        /// <summary>
        /// Raised just before the Direct3D Device is reinitialized.
        /// </summary>
        public event EventHandler D3DDeviceReInitializing;
        /// <summary>
        /// Raised just after the Direct3D Device has been reinitialized.
        /// </summary>
        public event EventHandler D3DDeviceReInitialized;
        /// <summary>
        /// Event handler to raise when the control is rendering.
        /// </summary>
        public event EventHandler Rendering;
        /// <summary>
        /// Called after the Direct3D Device is created.
        /// </summary>
        /// <seealso cref="D3DDeviceCreated"/>
        protected virtual void OnDeviceCreated() {
            // Device events are always raised on the UI thread. A caller on another thread blocks
            // until the handlers return.
            if(InvokeRequired) {
                Invoke(new ThreadStart(OnDeviceCreated));
                return;
            }
            if(D3DDeviceCreated != null) {
                D3DDeviceCreated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called before the Direct3D Device is disposed.
        /// </summary>
        /// <seealso cref="D3DDeviceDisposing"/>
        protected virtual void OnDeviceDisposing() {
            if(InvokeRequired) {
                Invoke(new ThreadStart(OnDeviceDisposing));
                return;
            }
            if(D3DDeviceDisposing != null) {
                D3DDeviceDisposing(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called after the Direct3D Device is disposed.
        /// </summary>
        /// <seealso cref="D3DDeviceDisposed"/>
        protected virtual void OnDeviceDisposed() {
            if(InvokeRequired) {
                Invoke(new ThreadStart(OnDeviceDisposed));
                return;
            }
            if(D3DDeviceDisposed != null) {
                D3DDeviceDisposed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called just before the Direct3D Device is reinitialized.
        /// </summary>
        /// <seealso cref="D3DDeviceReInitializing"/>
        protected virtual void OnDeviceReInitializing() {
            if(InvokeRequired) {
                Invoke(new ThreadStart(OnDeviceReInitializing));
                return;
            }
            if(D3DDeviceReInitializing != null) {
                D3DDeviceReInitializing(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called just after the Direct3D Device has been reinitialized.
        /// </summary>
        /// <seealso cref="D3DDeviceReInitialized"/>
        protected virtual void OnDeviceReInitialized() {
            if(InvokeRequired) {
                Invoke(new ThreadStart(OnDeviceReInitialized));
                return;
            }
            if(D3DDeviceReInitialized != null) {
                D3DDeviceReInitialized(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called each frame the control is rendered.
        /// </summary>
        /// <seealso cref="Rendering"/>
        protected virtual void OnRender() {
            // Called on the UI thread between BeginScene and EndScene.
            if(Rendering != null) {
                Rendering(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This method empties the background.
        /// </summary>
        /// <param name="e">Paint Event Arguments</param>
        protected override void OnPaintBackground(PaintEventArgs e) {
        }

        /// <summary>
        /// Gets the Direct3D9 interface for this application.
        /// </summary>
        public static Direct3D Direct3D {
            get {
                if(d3d == null) {
                    // d3d is static and shared by every instance; each constructor also overwrites
                    // it.
                    d3d = D3D9Constants.Instance.Direct3D;
                }
                return d3d;
            }
        }

        /// <summary>
        /// Gets the Direct3D Device.
        /// </summary>
        public SlimDX.Direct3D9.Device D3DDevice {
            get { return d3dDevice; }
        }

        /// <summary>
        /// Gets or sets the requested anti-aliasing level.  The value <c>int.MaxValue</c> requests the
        /// highest available level.  Setting this reinitializes the device if it exists.
        /// </summary>
        public int AntiAliasingLevel {
            get {
                return aaLevel;
            }
            set {
                if(value < 0) {
                    throw new ArgumentOutOfRangeException("Anti-Aliasing level must be greater than or equal to 0.");
                }
                // With no device the value is only stored. It is checked when the device is
                // created.
                if(d3dDevice == null) {
                    aaLevel = value;
                    return;
                }
                aaLevel = value;
                ReInitD3DDevice();
            }
        }

        /// <summary>
        /// Gets the anti-aliasing level that is actually applied to the device.
        /// </summary>
        public int EffectiveAntiAliasingLevel {
            get {
                // Valid levels are 0 to available - 1, and int.MaxValue selects the top one, so 4
                // available gives 3. An explicit level at or above available throws, and the
                // exception surfaces from InitD3DDevice, ReInitD3DDevice or the AntiAliasingLevel
                // setter.
                int available = AvailableAntiAliasingLevels;
                if(available <= 0) {
                    return 0;
                }
                if(aaLevel == int.MaxValue) {
                    if(available > 0) {
                        return available - 1;
                    }
                    return 0;
                }
                if(aaLevel >= available) {
                    throw new ArgumentOutOfRangeException("Anti-Aliasing level set to " + aaLevel + " but " +
                        (available - 1).ToString() + " is the highest supported level.");
                }
                return aaLevel;
            }
        }

        /// <summary>
        /// Gets the number of multi-sample quality levels supported by the default adapter, or -1 if
        /// Direct3D is not available.
        /// </summary>
        public int AvailableAntiAliasingLevels {
            get {
                // Returns -1 until the static root exists, and EffectiveAntiAliasingLevel treats
                // that as no anti-aliasing.
                if(d3d == null) {
                    return -1;
                }

                int levels;
                // Queries adapter 0 with its current display format, windowed, non-maskable. These
                // match the device settings used in InitD3DDevice.
                DisplayMode mode = d3d.GetAdapterDisplayMode(0);
                d3d.CheckDeviceMultisampleType(0, SlimDX.Direct3D9.DeviceType.Hardware, mode.Format,
                    true, MultisampleType.NonMaskable, out levels);
                return levels;
            }
        }

        /// <summary>
        /// Gets a flag specifying whether or not the Direct3D render loop is running.
        /// </summary>
        public bool RenderLoopRunning {
            get { return renderLoopRunning; }
        }

        /// <summary>
        /// Tells the render manager to enable or disable animation.  Since animation is
        /// usually updated in the render cycle, this should trigger a render.
        /// </summary>
        protected virtual bool Animate {
            get {
                return animate;
            }
            set {
                // The flag is stored before DoRender so the woken loop sees the new value.
                animate = value;

                // Render to force animations to be shown immediately
                if(animate) {
                    DoRender();
                }
            }
        }

        /// <summary>
        /// Tells whether or not the renderer is actively animating.  This is <c>true</c> if animation is
        /// allowed and <c>Animate</c> is set to true.
        /// </summary>
        public virtual bool Animating {
            get {
                return Animate && allowAnimation;
            }
        }

        /// <summary>
        /// This property allows for control of animation.  Sometimes it is necessary to
        /// temporarily suspend animation regardless of whether or not it is being
        /// managed by the DXObject.
        /// </summary>
        /// <remarks>
        /// This property lets you control animation when necessary.  Normally the
        /// DXObject manages animation with the <c>Animate</c> property; however,
        /// that does not allow for the ability to temporarily suspend animation.<br/>
        /// <br/>
        /// For example, in a rendering loop, to gracefully dispose of control objects
        /// before they are disposed of by the garbage collector, it is necessary to
        /// halt animation in the loop by setting this property to false; thus
        /// pausing animation.  Afterwards, it may be set back to the default
        /// <c>true</c> by making a call to this method.
        /// </remarks>
        public bool AllowAnimation {
            get {
                return allowAnimation;
            }
            set {
                // Only an actual change triggers a render.
                if(allowAnimation != value) {
                    allowAnimation = value;
                    DoRender();
                }
            }
        }

        /// <summary>
        /// Controls the maximum FPS that will be attained by this render manager.  The value
        /// can be adjusted to be higher or lower as necessary.
        /// </summary>
        public int MaxFPS {
            get {
                return maxFPS;
            }
            set {
                // Zero and negative values are ignored, which keeps 1000 / maxFPS in the loop from
                // dividing by zero.
                if(value > 0) {
                    maxFPS = value;
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SlimDXD3D9Control() {
            // Clears the shared static root, which every instance reads.
            d3d = null;

            d3dDevice = null;
            this.aaLevel = int.MaxValue;
            renderLoopRunning = false;
            sw = new Stopwatch();

            InitializeComponent();

            if(!DesignMode) {
                // Create a new Direct3D root
                d3d = D3D9Constants.Instance.Direct3D;
            }

            // Set the renderer options
            renderThread = null;
            doRender = true;
            renderWaitEvent = new AutoResetEvent(false);
            animatedObjects = new List<object>();
            animate = false;
            allowAnimation = true;
        }

        /// <summary>
        /// Handles the resize event.  This resets the Direct3D device if it is initialized and
        /// will respond to the viewport being resized.
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // A zero-sized client area, such as a minimized window, leaves the back buffer size
            // and device unchanged. Without a device (none yet, or disposed) there is nothing to
            // reset; InitD3DDevice takes the size then.
            if(d3dpp == null || d3dDevice == null || ClientRectangle.Width < 1 || ClientRectangle.Height < 1) {
                return;
            }

            d3dpp.BackBufferHeight = this.ClientRectangle.Height;
            d3dpp.BackBufferWidth = this.ClientRectangle.Width;
            ReInitD3DDevice();

            if(renderLoopRunning) {
                // Draws at once so the resized view does not wait up to a second for the idle loop
                // to wake.
                renderFrame();
            }
        }

        /// <summary>
        /// Gives the control the focus when a mouse button is pressed on it.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            this.Focus();
        }

        /// <summary>
        /// Initializes the Direct3D device associated with this panel.  This method will throw
        /// an exception if it is called when the device is already initialized.
        /// </summary>
        public virtual void InitD3DDevice() {
            // Check for Direct3D support
            if(d3d == null) {
                d3d = D3D9Constants.Instance.Direct3D;
            }
            if(d3dDevice != null) {
                throw new InvalidOperationException("Direct3D device is already initialized.");
            }

            // First create the presentation parameters and initialize them
            d3dpp = new PresentParameters {
                AutoDepthStencilFormat = Format.D16,
                DeviceWindowHandle = this.Handle,
                EnableAutoDepthStencil = true,
                BackBufferWidth = this.ClientRectangle.Width,
                BackBufferHeight = this.ClientRectangle.Height,
                BackBufferCount = 1,
                BackBufferFormat = Format.A8R8G8B8,
                MultisampleQuality = EffectiveAntiAliasingLevel,
                PresentationInterval = PresentInterval.Immediate,
                SwapEffect = SwapEffect.Discard,
                Windowed = true,
            };

            // Quality 0 means no multisampling; any higher quality uses the non-maskable type.
            d3dpp.Multisample = d3dpp.MultisampleQuality > 0 ? MultisampleType.NonMaskable : MultisampleType.None;

            // Create the D3D device
            try {
                // Tries hardware vertex processing first and falls back to software if creation
                // throws. Multithreaded allows calls from more than one thread, and FpuPreserve
                // stops Direct3D from changing FPU precision for the process.
                d3dDevice = new SlimDX.Direct3D9.Device(d3d, 0, SlimDX.Direct3D9.DeviceType.Hardware, this.Handle,
                    CreateFlags.Multithreaded | CreateFlags.FpuPreserve | CreateFlags.HardwareVertexProcessing, d3dpp);
            }
            catch(Exception) {
                d3dDevice = new SlimDX.Direct3D9.Device(d3d, 0, SlimDX.Direct3D9.DeviceType.Hardware, this.Handle,
                    CreateFlags.Multithreaded | CreateFlags.FpuPreserve | CreateFlags.SoftwareVertexProcessing, d3dpp);
            }

            // Set the render states
            d3dDevice.SetRenderState(RenderState.Lighting, true);
            // Reset puts render states back to their defaults, so ReInitD3DDevice re-applies these
            // same three. Keep both lists identical.
            d3dDevice.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
            d3dDevice.SetRenderState(RenderState.ZEnable, true);

            OnDeviceCreated();
        }

        /// <summary>
        /// Reinitializes the Direct3D device.  This is automatically handled when the device is lost,
        /// but can also be called explicitly.  This method will throw an exception if called while the device
        /// is not initialized.
        /// </summary>
        protected virtual SlimDX.Result ReInitD3DDevice() {
            if(d3d == null || d3dDevice == null)
                throw new InvalidOperationException("D3D9 Device must be initialized before being reinitialized.");

            if(InvokeRequired) {
                // The reset runs on the UI thread. Callers on other threads block and receive its
                // result.
                return (SlimDX.Result)Invoke(new ReInitDel(ReInitD3DDevice));
            }

            SlimDX.Result result = d3dDevice.TestCooperativeLevel();
            OnDeviceReInitializing();

            try {
                // Recomputed so that a changed AntiAliasingLevel takes effect. An out-of-range
                // level throws ArgumentOutOfRangeException, which is not caught here.
                d3dpp.MultisampleQuality = EffectiveAntiAliasingLevel;
                d3dpp.Multisample = d3dpp.MultisampleQuality > 0 ? MultisampleType.NonMaskable : MultisampleType.None;
                result = d3dDevice.Reset(d3dpp);
                if(result != ResultCode.Success) {
                    return result;
                }
            }
            catch(Direct3D9Exception e) {
                // Failures are returned, not thrown. OnDeviceReInitialized is raised only on
                // success, although OnDeviceReInitializing has already been raised.
                return e.ResultCode;
            }

            // Set the render states
            d3dDevice.SetRenderState(RenderState.Lighting, true);
            d3dDevice.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
            d3dDevice.SetRenderState(RenderState.ZEnable, true);

            OnDeviceReInitialized();
            return ResultCode.Success;
        }

        /// <summary>
        /// Disposes of the Direct3D device.  This method is automatically called by the runtime if a device that is already
        /// initialized is disposed of.
        /// </summary>
        public virtual void DisposeDirect3DDevice() {
            if(d3dDevice == null) {
                return;
            }
            // Raised while the device is still valid, so handlers can release resources tied to
            // it.
            OnDeviceDisposing();

            d3dDevice.Dispose();
            d3dDevice = null;

            OnDeviceDisposed();
        }

        /// <summary>
        /// Adds an animated object to this control (if not already added).  If there are no animated
        /// objects then the <c>Animate</c> flag must be set to <c>true</c>.
        /// </summary>
        public void AddAnimatedObject(object animatedObject) {
            bool wasEmpty;

            // The Animate setter, and the render it requests, runs while the lock is held.
            lock(animatedObjects) {
                wasEmpty = animatedObjects.Count == 0;
                if(!animatedObjects.Contains(animatedObject)) {
                    animatedObjects.Add(animatedObject);
                }
                // Animation is switched on only when the first object arrives. Adding an object
                // already present leaves the list unchanged.
                if(wasEmpty) {
                    Animate = true;
                }
            }
        }

        /// <summary>
        /// Removes an animated object from this control.  If this is the last animated object
        /// then the <c>Animate</c> flag will be set to <c>false</c>.
        /// </summary>
        public void RemoveAnimatedObject(object animatedObject) {
            lock(animatedObjects) {
                if(animatedObjects.Contains(animatedObject)) {
                    animatedObjects.Remove(animatedObject);
                }
                // Also runs when the object was not present, so removing from an empty list
                // switches animation off.
                if(animatedObjects.Count == 0) {
                    Animate = false;
                }
            }
        }

        /// <summary>
        /// Starts the render loop.
        /// </summary>
        public void StartRenderLoop() {
            if(renderLoopRunning) {
                return;
            }
            if(d3dDevice == null) {
                // The device is created on the first start; later starts reuse it.
                InitD3DDevice();
            }

            renderLoopRunning = true;
            renderThread = new Thread(new ThreadStart(runDirect3DRenderLoop));
            renderThread.Name = this.Name + " - Direct3D9 Render Thread";
            renderThread.IsBackground = true;
            renderThread.Start();
        }

        /// <summary>
        /// Stops the render loop.
        /// </summary>
        public void StopRenderLoop() {
            if(!renderLoopRunning) {
                return;
            }
            // The thread is not joined. It exits at its next check of the flag or of renderThread
            // (so a quick restart does not leave it running beside the new one), and renderFrame
            // returns early once the flag is false.
            renderLoopRunning = false;
            renderThread = null;
        }

        /// <summary>
        /// Actively initiate control rendering.
        /// </summary>
        public void DoRender() {
            if(this.IsDisposed) {
                return;
            }
            // doRender makes the next iteration draw even when not animating; it is set before Set
            // wakes a waiting loop early, so the woken loop finds it.
            doRender = true;
            renderWaitEvent.Set();
        }

        /// <summary>
        /// Paints the control.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            DoRender();
        }

        /// <summary>
        /// Implementation of the Direct3D render loop.
        /// </summary>
        private void runDirect3DRenderLoop() {
            // Read once when the loop starts, so a changed MaxFPS applies from the next
            // StartRenderLoop. At 30 FPS the budget is 1000 / 30 = 33 ms.
            int frameBudgetMs = 1000 / maxFPS;

            while(renderLoopRunning && renderThread == Thread.CurrentThread) {
                try {
                    sw.Start();

                    if(doRender || (Animate && allowAnimation)) {
                        // Invoke runs the frame on the UI thread and blocks this thread until it
                        // finishes.
                        Invoke(new D3DRenderFrameDel(renderFrame));
                        doRender = false;
                    }

                    // When idle, the loop waits up to 1 s unless DoRender wakes it. When
                    // animating, it waits out the rest of the frame budget: a 33 ms budget minus
                    // 10 ms spent gives 23 ms. A frame that overran gets no wait.
                    int waitInterval = 1000;
                    if(Animate && allowAnimation) {
                        waitInterval = (int)(frameBudgetMs - sw.ElapsedMilliseconds);
                    }
                    if(waitInterval > 0) {
                        try {
                            renderWaitEvent.WaitOne(waitInterval);
                        }
                        catch(ThreadInterruptedException) { /* just skip */
                        }
                    }

                    // Stops the stopwatch and zeroes it, so each iteration times only itself.
                    sw.Reset();
                }
                catch(Exception) {
                    // A failed frame (for example a reset refused for its anti-aliasing level) is
                    // tried again after the idle wait, so the loop does not spin.
                    sw.Reset();
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Renders one frame of the rendering window.
        /// </summary>
        private SlimDX.Result renderFrame() {
            // A frame queued through Invoke before StopRenderLoop returns without drawing.
            if(!renderLoopRunning)
                return ResultCode.Success;

            try {
                // Any state other than success after a reset attempt, including a device that is
                // still lost, skips this frame. The next frame tries again.
                SlimDX.Result result = d3dDevice.TestCooperativeLevel();
                // Check for reset...
                if(result == ResultCode.DeviceNotReset) {
                    result = ReInitD3DDevice();
                }
                if(result != ResultCode.Success) {
                    return ResultCode.DeviceNotReset;
                }

                // Draw the scene
                d3dDevice.Clear(ClearFlags.Target | ClearFlags.ZBuffer, new Color4(BackColor), 1, 0);

                result = d3dDevice.BeginScene();
                if(result != ResultCode.Success) {
                    return result;
                }

                // Get the world matrix...
                d3dDevice.GetTransform(TransformState.World);
                try {
                    // Handler exceptions are swallowed so EndScene and Present still run and the
                    // loop keeps going.
                    OnRender();
                }
                catch(Exception) { /* dont care */ }

                d3dDevice.EndScene();
                d3dDevice.Present();

                return ResultCode.Success;
            }
            catch(Direct3D9Exception) {
                return ResultCode.Failure;
            }
        }

        /// <summary>
        /// This method can be used to capture a frame from the Direct3D device.  The current view is captured, rendered and
        /// returned as a <c>CapturedFrame</c>.
        /// </summary>
        /// <returns>The captured <c>CapturedFrame</c>.</returns>
        public CapturedFrame CaptureFrame() {
            // Requires a running loop and an existing device.
            if(d3d == null || d3dDevice == null || !renderLoopRunning) {
                throw new InvalidOperationException("Cannot capture frame unless render loop is running.");
            }
            SlimDX.Result result = d3dDevice.TestCooperativeLevel();
            // Check for reset...
            if(result == ResultCode.DeviceNotReset) {
                result = ReInitD3DDevice();
            }
            if(result != ResultCode.Success) {
                throw new Direct3D9Exception("Unable to capture screenshot.");
            }

            // Draw the scene
            d3dDevice.Clear(ClearFlags.Target | ClearFlags.ZBuffer, new Color4(BackColor), 1, 0);

            result = d3dDevice.BeginScene();
            if(result != ResultCode.Success) {
                throw new Direct3D9Exception("Unable to capture screenshot.");
            }

            // Get the world matrix...
            d3dDevice.GetTransform(TransformState.World);
            try {
                OnRender();
            }
            catch(Exception) { /* could originate from the user... */
            }

            // Present is not called, so the frame stays in the back buffer and is never shown
            // before being read.
            d3dDevice.EndScene();

            // Retrieve the back buffer
            Surface backBuffer = d3dDevice.GetBackBuffer(0, 0);
            // Swap chain 0, back buffer 0 is the only back buffer, since BackBufferCount is 1.
            return new CapturedFrame(backBuffer);
        }

        /// <summary>
        /// Disposes of the control graphics resources.
        /// </summary>
        /// <param name="disposing">A flag specifying whether the caller initiated the disposal of this object.</param>
        protected override void Dispose(bool disposing) {
            // Clears the loop flag first. Frames still queued then return before touching the
            // device disposed next.
            if(renderLoopRunning) {
                StopRenderLoop();
            }
            // Runs on both the disposing path and the finalizer path.
            DisposeDirect3DDevice();
            if(renderWaitEvent != null) {
                renderWaitEvent.Close();
                renderWaitEvent = null;
            }
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
