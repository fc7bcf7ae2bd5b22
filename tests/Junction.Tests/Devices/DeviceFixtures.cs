using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Junction.Tests.Devices
{
    /// <summary>
    /// One MonoGame Game with a GraphicsDeviceManager, started once for every test that needs its
    /// GraphicsDevice (under the X server from xvfb-run).
    /// </summary>
    public sealed class GraphicsFixture : IDisposable
    {
        public Game Game { get; private set; }

        public GraphicsFixture()
        {
            Game = new Game();
            new GraphicsDeviceManager(Game);
            Game.RunOneFrame();
        }

        public GraphicsDevice Device
        {
            get { return Game.GraphicsDevice; }
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Graphics")]
    public class GraphicsCollection : ICollectionFixture<GraphicsFixture>
    {
    }
}
