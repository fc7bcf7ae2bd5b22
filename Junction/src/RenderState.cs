/*
 * Switches the graphics device among a handful of named render modes, each a fixed mix of blend,
 * depth-stencil, rasterizer and sampler states. _CurrentState records the last mode set through
 * these methods, so a repeated request returns without touching the device. The cache only sees
 * changes made here: if other code alters device state, a later request for the cached mode is
 * still skipped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// sets and remembers current render state so it doesn't waste time
/// resetting the same states multiple times.
/// </summary>
public static class RenderState
{
    /// <summary>
    /// Unknown is the starting value, so the first request for any mode always writes to the
    /// device.
    /// </summary>
    private enum RenderStateEnum
    {
        Unknown = 0,
        Default = 1,
        Additive = 2,
        AdditiveNoCull = 3,
        AlphaBlend = 4,
        LaserDefault = 5
    }

    static RenderStateEnum _CurrentState = RenderState.RenderStateEnum.Unknown;
    static readonly BlendState _LaserBlend = MyBlend();

    /// <summary>
    /// Shared by every mode for sampler slots 0 and 1: linear filtering with all three texture axes
    /// clamped.
    /// </summary>
    public static SamplerState SamplerStateClamp = new SamplerState()
    {
        Filter = TextureFilter.Linear,
        AddressU = TextureAddressMode.Clamp,
        AddressV = TextureAddressMode.Clamp,
        AddressW = TextureAddressMode.Clamp
    };

    /// <summary>determines if render state is similar
    /// to "3D Mode, our default location.
    /// </summary>
    public static bool IsThreeD(GraphicsDevice GraphicsDevice)
    {
        // The first three checks compare object references, so they pass only when the exact
        // built-in state objects are set, not an equal-valued copy. The sampler check compares
        // address modes, so any clamping sampler passes.
        if (GraphicsDevice.BlendState != BlendState.Opaque) return false;
        if (GraphicsDevice.DepthStencilState != DepthStencilState.Default) return false;
        if (GraphicsDevice.RasterizerState != RasterizerState.CullCounterClockwise) return false;
        if (GraphicsDevice.SamplerStates[0].AddressU != TextureAddressMode.Clamp ||
            GraphicsDevice.SamplerStates[0].AddressV != TextureAddressMode.Clamp ||
            GraphicsDevice.SamplerStates[0].AddressW != TextureAddressMode.Clamp) return false;
        return true;
    }

    /// <summary>Sets render state to "Default Mode", no alpha,
    /// default depth stencil, counter-clockwise culling.
    /// </summary>
    public static void RevertDefault(GraphicsDevice GraphicsDevice)
    {

        // Writes unconditionally, unlike the other modes, so it also brings the device back in
        // line with the cache after outside changes.
        GraphicsDevice.BlendState = BlendState.Opaque;
        GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        GraphicsDevice.SamplerStates[0] = SamplerStateClamp;
        GraphicsDevice.SamplerStates[1] = SamplerStateClamp;
        _CurrentState = RenderStateEnum.Default;

    }

    /// <summary>Sets render state to "Additive Mode", counter-clockwise culling.
    /// </summary>
    public static void RevertAdditive(GraphicsDevice GraphicsDevice)
    {

        if (_CurrentState == RenderStateEnum.Additive) return;

        GraphicsDevice.BlendState = BlendState.Additive;
        // DepthRead tests against depth without writing it, so additive geometry is hidden by
        // solid surfaces but does not hide what is drawn after it.
        GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
        GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        GraphicsDevice.SamplerStates[0] = SamplerStateClamp;
        GraphicsDevice.SamplerStates[1] = SamplerStateClamp;
        _CurrentState = RenderStateEnum.Additive;

    }

    /// <summary>Sets render state to "Additive Mode", no culling.
    /// </summary>
    public static void RevertAdditiveNoCull(GraphicsDevice GraphicsDevice)
    {

        if (_CurrentState == RenderStateEnum.AdditiveNoCull) return;

        GraphicsDevice.BlendState = BlendState.Additive;
        GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
        // CullNone draws both faces of each triangle, for additive geometry seen from either side.
        GraphicsDevice.RasterizerState = RasterizerState.CullNone;
        GraphicsDevice.SamplerStates[0] = SamplerStateClamp;
        GraphicsDevice.SamplerStates[1] = SamplerStateClamp;
        _CurrentState = RenderStateEnum.AdditiveNoCull;

    }

    /// <summary>
    /// Sets render state to "Alpha Blend Mode", for using textures with
    /// alpha pixels in them.
    /// </summary>
    public static void RevertAlphaBlend(GraphicsDevice GraphicsDevice)
    {

        if (_CurrentState == RenderStateEnum.AlphaBlend) return;

        GraphicsDevice.BlendState = BlendState.AlphaBlend;
        GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
        GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        GraphicsDevice.SamplerStates[0] = SamplerStateClamp;
        GraphicsDevice.SamplerStates[1] = SamplerStateClamp;
        _CurrentState = RenderStateEnum.AlphaBlend;

    }

    /// <summary>
    /// Sets render state to "Laser Mode"
    /// </summary>
    public static void LaserDefault(GraphicsDevice GraphicsDevice)
    {

        if (_CurrentState == RenderStateEnum.LaserDefault) return;

        // One BlendState serves every switch into this mode.
        GraphicsDevice.BlendState = _LaserBlend;
        // Unlike the additive and alpha-blend modes, laser mode keeps full depth writes.
        GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        GraphicsDevice.SamplerStates[0] = SamplerStateClamp;
        GraphicsDevice.SamplerStates[1] = SamplerStateClamp;
        _CurrentState = RenderStateEnum.LaserDefault;

    }

    /// <summary>
    /// Colour and alpha both become source times source alpha plus destination times one, an
    /// additive blend weighted by alpha.
    /// </summary>
    private static BlendState MyBlend()
    {
        var blend = new BlendState();
        blend.ColorSourceBlend = Blend.SourceAlpha;
        blend.ColorDestinationBlend = Blend.One;
        blend.AlphaSourceBlend = blend.ColorSourceBlend;
        blend.AlphaDestinationBlend = blend.ColorDestinationBlend;
        return blend;
    }
    private static SamplerState MyClamp()
    {
        var sampler = new SamplerState();
        sampler.AddressU = TextureAddressMode.Clamp;
        sampler.AddressV = TextureAddressMode.Clamp;
        sampler.AddressW = TextureAddressMode.Clamp;
        return sampler;
    }

}
