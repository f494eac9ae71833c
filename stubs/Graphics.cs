// Stand-in for XNA Framework 3.1 (see README): the graphics types the game calls. They keep what
// is set on them and draw no pixel; SpriteBatch.DrawString records its text for the frame's line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.Xna.Framework.Graphics
{
    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2 }
    public enum PrimitiveType { TriangleStrip }
    public enum BufferUsage { WriteOnly }
    public enum SpriteBlendMode { AlphaBlend, Additive }
    public enum SpriteSortMode { FrontToBack }
    public enum SaveStateMode { None, SaveState }
    [Flags]
    public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }
    public enum Blend { One, SourceAlpha, InverseSourceAlpha }

    public class Viewport
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        internal Viewport(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public float AspectRatio
        {
            get { return (float)Width / Height; }
        }

        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            System.Numerics.Vector4 clip = System.Numerics.Vector4.Transform(
                new System.Numerics.Vector4(source.ToNumerics(), 1), world.M * view.M * projection.M);
            return new Vector3((clip.X / clip.W + 1) * Width / 2, (1 - clip.Y / clip.W) * Height / 2, clip.Z / clip.W);
        }
    }

    public class RenderState
    {
        public bool DepthBufferEnable { get; set; }
    }

    public class VertexStream
    {
        internal VertexBuffer Source { get; private set; }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            Source = vb;
        }
    }

    public class GraphicsDevice
    {
        internal readonly List<string> DrawnTexts = new List<string>();
        public Viewport Viewport { get; internal set; }
        public RenderState RenderState { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStream[] Vertices { get; private set; }

        internal GraphicsDevice()
        {
            RenderState = new RenderState();
            Vertices = new VertexStream[] { new VertexStream() };
        }

        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
    }

    public struct VertexElement { }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice device, VertexElement[] elements) { }
    }

    public struct VertexPositionTexture
    {
        public static readonly VertexElement[] VertexElements = new VertexElement[2];
        public const int SizeInBytes = 20;
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }

    public class VertexBuffer
    {
        internal Array Data { get; private set; }

        public VertexBuffer(GraphicsDevice device, int sizeInBytes, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct
        {
            Data = (T[])data.Clone();
        }
    }

    public class Texture2D
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        // The size is read from the PNG header (IHDR: width and height, big-endian, at byte 16).
        internal Texture2D(string path)
        {
            byte[] png = File.ReadAllBytes(path);
            Width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
            Height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
        }
    }

    public class SpriteFont
    {
        readonly float size;

        internal SpriteFont(string path)
        {
            size = float.Parse(Regex.Match(File.ReadAllText(path), @"<Size>\s*([0-9.]+)\s*</Size>").Groups[1].Value,
                System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Width is estimated as 0.6 of the font's Size per character and height as 1.25 of Size,
        /// where XNA sums the glyph widths and uses the font's line spacing; for example, "Score"
        /// at Size 20 measures 60 by 25.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            return new Vector2(text.Length * size * 0.6f, size * 1.25f);
        }
    }

    public class SpriteBatch
    {
        readonly GraphicsDevice device;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
        }

        /// <summary>
        /// Begin and End keep no state, so DrawString works outside them, whereas XNA throws
        /// InvalidOperationException when drawing is attempted before Begin.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix) { }

        public void End() { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            device.DrawnTexts.Add(text);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            device.DrawnTexts.Add(text);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth) { }
    }

    public class EffectPass
    {
        public void Begin() { }

        public void End() { }
    }

    public class EffectTechnique
    {
        public string Name { get; private set; }
        public List<EffectPass> Passes { get; private set; }

        internal EffectTechnique(string name, int passes)
        {
            Name = name;
            Passes = new List<EffectPass>();
            for (int i = 0; i < passes; i++)
                Passes.Add(new EffectPass());
        }
    }

    public class EffectParameter
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        internal EffectParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Texture2D value) { Value = value; }
        public void SetValue(float value) { Value = value; }
        public void SetValue(bool value) { Value = value; }
        public void SetValue(Vector3 value) { Value = value; }
    }

    public class EffectCollection<T> where T : class
    {
        internal readonly List<T> Items = new List<T>();
        readonly Func<T, string> name_of;

        internal EffectCollection(Func<T, string> nameOf)
        {
            name_of = nameOf;
        }

        // An unknown name gives null, as in XNA.
        public T this[string name]
        {
            get { return Items.Find(item => name_of(item) == name); }
        }
    }

    public class Effect
    {
        public EffectTechnique CurrentTechnique { get; set; }
        public EffectCollection<EffectTechnique> Techniques { get; private set; }
        public EffectCollection<EffectParameter> Parameters { get; private set; }

        Effect()
        {
            Techniques = new EffectCollection<EffectTechnique>(t => t.Name);
            Parameters = new EffectCollection<EffectParameter>(p => p.Name);
        }

        // Techniques (with their passes) and the global parameters are read from the .fx source.
        internal Effect(string path) : this()
        {
            string fx = File.ReadAllText(path);
            foreach (Match m in Regex.Matches(fx, @"technique\s+(\w+)\s*\{((?:[^{}]|\{[^{}]*\})*)\}"))
                Techniques.Items.Add(new EffectTechnique(m.Groups[1].Value, Regex.Matches(m.Groups[2].Value, @"\bpass\s+\w+").Count));
            // Only float, bool or Texture globals declared on their own line with no initializer
            // are found, and each starts with a null Value; any other parameter name gives null
            // from Parameters, whereas XNA lists every parameter of the effect.
            foreach (Match m in Regex.Matches(fx, @"^\s*(?:float[1-4]?(?:x[1-4])?|bool|Texture)\s+(\w+)\s*;", RegexOptions.Multiline))
                Parameters.Items.Add(new EffectParameter(m.Groups[1].Value, null));
            CurrentTechnique = Techniques.Items.Count > 0 ? Techniques.Items[0] : null;
        }

        public Effect Clone(GraphicsDevice device)
        {
            Effect copy = new Effect();
            copy.Techniques.Items.AddRange(Techniques.Items);
            foreach (EffectParameter p in Parameters.Items)
                copy.Parameters.Items.Add(new EffectParameter(p.Name, p.Value));
            copy.CurrentTechnique = CurrentTechnique;
            return copy;
        }

        public void Begin() { }

        public void End() { }
    }

    public class ModelBone
    {
        public int Index { get; internal set; }
    }

    public class ModelMeshPart
    {
        public Effect Effect { get; set; }
    }

    public class ModelMesh
    {
        public string Name { get; internal set; }
        public ModelBone ParentBone { get; internal set; }
        public List<ModelMeshPart> MeshParts { get; private set; }

        internal ModelMesh()
        {
            MeshParts = new List<ModelMeshPart>();
        }

        public IEnumerable<Effect> Effects
        {
            get { return MeshParts.ConvertAll(part => part.Effect); }
        }

        public void Draw() { }
    }

    // One mesh with one part, hanging from one bone.
    public class Model
    {
        public List<ModelBone> Bones { get; private set; }
        public List<ModelMesh> Meshes { get; private set; }

        internal Model(string path)
        {
            ModelBone root = new ModelBone();
            ModelMesh mesh = new ModelMesh();
            mesh.Name = Path.GetFileNameWithoutExtension(path);
            mesh.ParentBone = root;
            // The part gets no effect, so Effects yields null until one is assigned, whereas a
            // model loaded by XNA comes with an effect on each part.
            mesh.MeshParts.Add(new ModelMeshPart());
            Bones = new List<ModelBone> { root };
            Meshes = new List<ModelMesh> { mesh };
        }

        /// <summary>
        /// Every slot is filled with Identity, one slot per bone, whereas XNA composes each bone's
        /// transform with those of its parents.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
                destinationBoneTransforms[i] = Matrix.Identity;
        }
    }
}
