// Stand-in for XNA Game Studio 3.1: the graphics device and the art (GraphicsDeviceManager,
// GraphicsDevice, Viewport, RenderState, SpriteBatch, SpriteFont, Texture2D, Model, BasicEffect,
// GraphicsAdapter). Nothing reaches a window: what is drawn is recorded by Screen.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA, which creates its device only once the game starts and defaults to an 800x600
    /// back buffer, this stub creates a GraphicsDevice at once with a 1280x720 viewport, and its
    /// ApplyChanges does nothing, so a new preferred size or full-screen flag never reaches the
    /// device's Viewport.
    /// </summary>
    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            GraphicsDevice = new GraphicsDevice();
            PreferredBackBufferWidth = 1280;
            PreferredBackBufferHeight = 720;
            if (game != null) game.graphicsDeviceManager = this;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }
        public bool PreferMultiSampling { get; set; }
        /// <summary>The stand-in device is never lost, so this never fires.</summary>
        public event EventHandler DeviceReset { add { } remove { } }

        public void ApplyChanges() { }
    }

    public class GraphicsDeviceInformation
    {
        public GraphicsDeviceInformation() { PresentationParameters = new PresentationParameters(); }
        public PresentationParameters PresentationParameters { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation information) { GraphicsDeviceInformation = information; }
        public GraphicsDeviceInformation GraphicsDeviceInformation { get; private set; }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Unknown, Color }
    public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SaveStateMode { None, SaveState }

    public class PresentationParameters
    {
        public SurfaceFormat BackBufferFormat { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public int FullScreenRefreshRateInHz { get; set; }
        public bool IsFullScreen { get; set; }
    }

    public class DisplayMode
    {
        internal DisplayMode(int width, int height) { Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public SurfaceFormat Format { get { return SurfaceFormat.Color; } }
        public int RefreshRate { get { return 60; } }
    }

    /// <summary>The one adapter, offering a single 1280x720 display mode.</summary>
    public sealed class GraphicsAdapter
    {
        private static readonly GraphicsAdapter Default = new GraphicsAdapter();
        private readonly DisplayMode mode = new DisplayMode(1280, 720);

        public static GraphicsAdapter DefaultAdapter { get { return Default; } }
        public IEnumerable<DisplayMode> SupportedDisplayModes { get { return new[] { mode }; } }
        public DisplayMode CurrentDisplayMode { get { return mode; } }
    }

    public class GraphicsDevice
    {
        internal GraphicsDevice()
        {
            Viewport = new Viewport { Width = 1280, Height = 720, MaxDepth = 1f };
            RenderState = new RenderState();
        }

        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; private set; }

        /// <summary>Clearing the back buffer forgets what this frame drew so far.</summary>
        public void Clear(Color color) { Screen.Clear(); }
    }

    /// <summary>Simply holds the values it is given.</summary>
    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public CullMode CullMode { get; set; }
    }

    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        public float AspectRatio { get { return Height == 0 ? 0f : (float)Width / Height; } }
        public Rectangle TitleSafeArea { get { return new Rectangle(X, Y, Width, Height); } }

        /// <summary>From world space to screen pixels (and depth between MinDepth and MaxDepth).</summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = world * view * projection;
            Vector3 v = Vector3.Transform(source, m);
            float w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
            if (w != 0f) v /= w;
            return new Vector3((v.X + 1f) * 0.5f * Width + X,
                               (1f - v.Y) * 0.5f * Height + Y,
                               v.Z * (MaxDepth - MinDepth) + MinDepth);
        }

        /// <summary>The inverse of Project.</summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = Matrix.Invert(world * view * projection);
            Vector3 ndc = new Vector3((source.X - X) / Width * 2f - 1f,
                                      1f - (source.Y - Y) / Height * 2f,
                                      (source.Z - MinDepth) / (MaxDepth - MinDepth));
            Vector3 v = Vector3.Transform(ndc, m);
            float w = ndc.X * m.M14 + ndc.Y * m.M24 + ndc.Z * m.M34 + m.M44;
            if (w != 0f) v /= w;
            return v;
        }
    }

    /// <summary>A blank texture of a fixed size, carrying its asset name.</summary>
    public class Texture2D : IDisposable
    {
        internal Texture2D(string name) { Name = name; }
        public string Name { get; private set; }
        public int Width { get { return 100; } }
        public int Height { get { return 100; } }
        public void Dispose() { }
    }

    /// <summary>A font that measures every character 10 wide and 20 high.</summary>
    public class SpriteFont
    {
        internal SpriteFont(string name) { Name = name; }
        internal string Name { get; private set; }

        public Vector2 MeasureString(string text) { return new Vector2(text.Length * 10, 20); }
    }

    /// <summary>A model with one mesh drawn with one BasicEffect.</summary>
    public class Model
    {
        internal Model(string name)
        {
            Name = name;
            Meshes = new ReadOnlyCollection<ModelMesh>(new[] { new ModelMesh(name) });
        }

        internal string Name { get; private set; }
        public ReadOnlyCollection<ModelMesh> Meshes { get; private set; }
    }

    public class ModelMesh
    {
        internal ModelMesh(string name)
        {
            Name = name;
            Effects = new ReadOnlyCollection<BasicEffect>(new[] { new BasicEffect() });
        }

        public string Name { get; private set; }
        public ReadOnlyCollection<BasicEffect> Effects { get; private set; }

        /// <summary>Records the mesh with its effect's world translation and diffuse colour.</summary>
        public void Draw()
        {
            BasicEffect effect = Effects[0];
            Screen.Mesh(Name, effect.World.Translation, effect.DiffuseColor);
        }
    }

    public class BasicEffect
    {
        internal BasicEffect()
        {
            World = View = Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Texture2D Texture { get; set; }
        public bool TextureEnabled { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        /// <summary>
        /// Does nothing here, unlike XNA, where it turns on the effect's three default lights;
        /// ModelMesh.Draw records only the world translation and diffuse colour in any case.
        /// </summary>
        public void EnableDefaultLighting() { }
    }

    /// <summary>Records strings and sprites on the Screen, in the order they are drawn.</summary>
    public class SpriteBatch : IDisposable
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }

        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// Every Begin ignores its blend, sort and state modes and only clears Screen's text lines
        /// for the batch; unlike XNA, a second Begin, or a Draw with no Begin, throws nothing.
        /// </summary>
        public void Begin() { Screen.BeginBatch(); }
        public void Begin(SpriteBlendMode blendMode) { Screen.BeginBatch(); }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { Screen.BeginBatch(); }
        public void End() { Screen.BeginBatch(); }

        /// <summary>
        /// Each Draw overload records only the texture's name and ignores position, rectangle and
        /// colour; a null texture is recorded as [?], where XNA throws ArgumentNullException.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 position, Color color) { Screen.Sprite(texture); }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { Screen.Sprite(texture); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color) { Screen.Sprite(texture); }

        /// <summary>
        /// Font and colour are ignored: only the text and its position go to Screen, which joins
        /// strings drawn at the same height into one line.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            Screen.Text(text, position);
        }

        public void Dispose() { }
    }
}
