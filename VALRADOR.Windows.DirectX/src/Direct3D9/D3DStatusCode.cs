namespace VALRADOR.Windows.DirectX.Direct3D9
{
    /// <summary>
    /// DirectX status codes.  This is the system standard.
    /// </summary>
    public enum D3DStatusCode : uint
    {
        /// <summary>
        /// No effect.
        /// </summary>
        D3D_OK = 0x00000000,
        /// <summary>
        /// The pixel format of the primary surface is not compatible with the texture surface format.
        /// </summary>
        D3DERR_WRONGTEXTUREFORMAT = 0x88760818,
        /// <summary>
        /// The current texture blending operation is not supported by the hardware.
        /// </summary>
        D3DERR_UNSUPPORTEDCOLOROPERATION = 0x88760819,
        /// <summary>
        /// The current texture blending argument is not supported by the hardware.
        /// </summary>
        D3DERR_UNSUPPORTEDCOLORARG = 0x8876081A,
        /// <summary>
        /// The current texture blending alpha operation is not supported by the hardware.
        /// </summary>
        D3DERR_UNSUPPORTEDALPHAOPERATION = 0x8876081B,
        /// <summary>
        /// The current texture blending alpha argument is not supported by the hardware.
        /// </summary>
        D3DERR_UNSUPPORTEDALPHAARG = 0x8876081C,
        /// <summary>
        /// The current texture blending arguments exceed the hardware capabilities.
        /// </summary>
        D3DERR_TOOMANYOPERATIONS = 0x8876081D,
        /// <summary>
        /// The application is requesting more texture filtering operations than the device supports.
        /// </summary>
        D3DERR_CONFLICTINGTEXTUREFILTER = 0x8876081E,
        /// <summary>
        /// The device does not support the factor value.
        /// </summary>
        D3DERR_UNSUPPORTEDFACTORVALUE = 0x8876081F,
        /// <summary>
        /// One or more render states are inappropriate.
        /// </summary>
        D3DERR_CONFLICTINGRENDERSTATE = 0x88760821,
        /// <summary>
        /// The current texture filter is not supported by the hardware.
        /// </summary>
        D3DERR_UNSUPPORTEDTEXTUREFILTER = 0x88760822,
        /// <summary>
        /// The current textures cannot be simultaneously used. (For example, if all the textures use only one palette this status code will be returned.)
        /// </summary>
        D3DERR_CONFLICTINGTEXTUREPALETTE = 0x88760826,
        /// <summary>
        /// Internal driver error.
        /// </summary>
        D3DERR_DRIVERINTERNALERROR = 0x88760827,
        /// <summary>
        /// The requested item was not found.
        /// </summary>
        D3DERR_NOTFOUND = 0x88760866,
        /// <summary>
        /// More data was requested than available.
        /// </summary>
        D3DERR_MOREDATA = 0x88760867,
        /// <summary>
        /// (DirectX 9.0 and later) Device is lost and cannot be reset currently. To reset the device, the application must release all video memory references, and then call IDirect3DDevice9::TestCooperativeLevel to determine whether the device can be reset yet.
        /// </summary>
        D3DERR_DEVICELOST = 0x88760868,
        /// <summary>
        /// The device was lost but can now be reset, unlike D3DERR_DEVICELOST above, where
        /// resetting must wait.
        /// </summary>
        D3DERR_DEVICENOTRESET = 0x88760869,
        /// <summary>
        /// This device does not support the queried technique.
        /// </summary>
        D3DERR_NOTAVAILABLE = 0x8876086A,
        /// <summary>
        /// Direct3D does not have enough display memory to perform the operation.
        /// This value is returned if the display driver reports D3DERR_OUTOFMEMORY in response to a DdiCreateSurface or DdiReserveVideoMemory call.
        /// </summary>
        D3DERR_OUTOFVIDEOMEMORY = 0x8876017C,
        /// <summary>
        /// Device is an invalid device (IDirect3DDevice9 is not initialized). For more details, see the online documentation.
        /// </summary>
        D3DERR_INVALIDDEVICE = 0x8876086B,
        /// <summary>
        /// One or more of the parameters passed to the method are incorrect.
        /// </summary>
        D3DERR_INVALIDCALL = 0x8876086C,
        /// <summary>
        /// The driver encountered a problem and was not able to complete the requested operation. Or the device is invalid or lost. 
        /// </summary>
        D3DERR_DRIVERINVALIDCALL = 0x8876086D,
        /// <summary>
        /// The application requested an operation that is dependent on an IDirect3DSurface9 object that is currently rendering.
        /// </summary>
        D3DERR_WASSTILLDRAWING = 0x8876021C,
        /// <summary>
        /// Autogeneration of mipmap sublevels is not supported on this device.
        /// </summary>
        D3DOK_NOAUTOGEN = 0x0876086F,
        /// <summary>
        /// The values with the high bit set (0x8876....) are HRESULT failures. A signed HRESULT
        /// must be cast unchecked to this uint enum before comparing.
        /// </summary>
        D3DERR_DEVICEREMOVED = 0x88760870,
        /// <summary>
        /// These S_ codes and D3DOK_NOAUTOGEN have the high bit clear, so they are success codes. A
        /// failure test on the sign bit passes them as success.
        /// </summary>
        S_NOT_RESIDENT = 0x08760875,
        S_RESIDENT_IN_SHARED_MEMORY = 0x08760876,
        S_PRESENT_MODE_CHANGED = 0x08760877,
        /// <summary>
        /// The call succeeded, but the output window is covered, so nothing was shown.
        /// </summary>
        S_PRESENT_OCCLUDED = 0x08760878,
        /// <summary>
        /// Like a lost device, but reported as a separate code. Handle it apart from
        /// D3DERR_DEVICELOST.
        /// </summary>
        D3DERR_DEVICEHUNG = 0x88760874,
        /// <summary>
        /// Overlay and content-protection failures, not raised by the plain drawing here.
        /// </summary>
        D3DERR_UNSUPPORTEDOVERLAY = 0x8876087B,
        D3DERR_UNSUPPORTEDOVERLAYFORMAT = 0x8876087C,
        D3DERR_CANNOTPROTECTCONTENT = 0x8876087D,
        D3DERR_UNSUPPORTEDCRYPTO = 0x8876087E,
        /// <summary>
        /// Presentation statistics lost their continuity, so counts read before and after it should
        /// not be compared.
        /// </summary>
        D3DERR_PRESENT_STATISTICS_DISJOINT = 0x88760884,
    }
}
