/*
 * Wraps the XNA graphics device, sprite batch, fonts, textures, models and vertex buffers behind
 * integer-id calls, and adds game time that can pause, integer trigonometry and a small 16-byte
 * cipher. InitScreen must run before any drawing, since it creates the device, sprite batch and
 * matrices that the other methods read. Textures, models and vertex buffers are stored in arrays
 * by caller-chosen ids and looked up again by the draw calls. 2D drawing goes between
 * SpriteDrawBegin and SpriteDrawEnd. 3D drawing uses the shared effect field, which must be
 * assigned before LoadModel clones it into each mesh part.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Collections.Generic;
using System.Text;



namespace AdvancedTennis
{
	public class Canv
	{
        public const int MAX_FONT = 4;
        public const int MaxX = 1280;
        public const int MaxY = 720;
        public const int MaxXH = MaxX >> 1;//640
        public const int MaxYH = MaxY >> 1;//360
        /// <summary>
        /// Safe-area bounds keep a 10% margin on each side: 128 to 1152 horizontally and 72 to 648
        /// vertically.
        /// </summary>
        public const int MinXSafe = MaxX / 10;
        public const int MaxXSafe = MaxX - MaxX / 10;
        public const int MinYSafe = MaxY / 10;
        public const int MaxYSafe = MaxY - MaxY / 10;
        public const int CurrentTime_SCALE_FACTOR = 1;
        /// <summary>
        /// Seeded with 0, so the random sequence repeats on every run until SetRandSeed replaces
        /// it.
        /// </summary>
        private Random rand = new Random(0);
        private MainPRG main_prg;
        private GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        /// <summary>
        /// Passed to every default SpriteDrawBegin, so sprites placed in 1280x720 coordinates are
        /// scaled to the real viewport width.
        /// </summary>
        public Matrix spriteBatch_scalingmatrix;
        public float scaling_factor_2d;

        public object storage_state_obj;
        public StorageDevice storage_device;

        private SpriteFont[] font = new SpriteFont[MAX_FONT];
        
        public GraphicsDevice device;
        public Effect effect;

		public bool ActivateKeyRelease;
        public bool Pause;
        public bool UseSimplePause;
        /// <summary>
        /// While paused, CurrentTime returns this value, which freezes game time.
        /// </summary>
        public long PauseStartTime;
        /// <summary>
        /// The total paused time, in ticks, subtracted from the system tick count so that time
        /// skips over every pause.
        /// </summary>
        public long CurrentTimeOffset;


        /// <summary>
        /// Bit flags for the flag argument of DrawSpriteCropped and DrawSprite; they can be
        /// combined, for example 5 flips horizontally and centres the sprite.
        /// </summary>
        public const int DRAW_SPRITE_FLIP_HORIZONTAL = 1;
        public const int DRAW_SPRITE_FLIP_VERTICAL = 2;
        public const int DRAW_SPRITE_USE_CENTER_AS_REFERENCE = 4;

        public Vector3 default_light = new Vector3(0, 0, -1);
        /// <summary>
        /// Passing this zero vector to DrawModel turns lighting off.
        /// </summary>
        public Vector3 no_light = new Vector3(0, 0, 0);

        public Matrix viewMatrix;
        public Matrix projectionMatrix;
        public VertexDeclaration texturedVertexDeclaration;

        private Model[] model = new Model[50];
        public Texture2D[] texture = new Texture2D[128];
        public VertexBuffer[] vtx_buff = new VertexBuffer[50];

        /// <summary>
        /// Set by Crypto_Init; XORArrays reads 16 bytes from each key, so each key string must be
        /// at least 16 characters long.
        /// </summary>
        private byte[] crypto_keyA;
        private byte[] crypto_keyB;
        public ASCIIEncoding ascii_encoder = new ASCIIEncoding();

        public Canv(MainPRG _main_prg)
        {
            main_prg = _main_prg;
            ActivateKeyRelease = true;
            Pause = false;
            UseSimplePause = true;
            CurrentTimeOffset = 0;


            // The GraphicsDeviceManager must be created in the constructor, with the game object,
            // for XNA to create the device before InitScreen reads it.
            graphics = new GraphicsDeviceManager(_main_prg);
        }
        public void InitScreen()
        {
            graphics.PreferredBackBufferWidth = MaxX;
            graphics.PreferredBackBufferHeight = MaxY;
            graphics.IsFullScreen = false;
            graphics.PreferMultiSampling = true;
            graphics.SynchronizeWithVerticalRetrace = true;
            graphics.ApplyChanges();
            device = graphics.GraphicsDevice;
            
            spriteBatch = new SpriteBatch(device);

            for (int i = 0; i < MAX_FONT; i++)
            {
                // Loads the font assets "font01" to "font04" into slots 0 to 3; the Text calls
                // index this array by id_font.
                font[i] = main_prg.Content.Load<SpriteFont>("font0" + (i + 1));
            }

            // The ratio of the actual viewport width to the 1280-pixel design width; when the
            // requested 1280 is granted, it is 1.
            scaling_factor_2d = (float)graphics.GraphicsDevice.Viewport.Width / MaxX;
            spriteBatch_scalingmatrix = Matrix.CreateScale(scaling_factor_2d, scaling_factor_2d, 1.0f);
           
            texturedVertexDeclaration = new VertexDeclaration(device, VertexPositionTexture.VertexElements);

            viewMatrix = Matrix.Identity;
            // Uses a narrow field of view of pi/8 and a near plane of 10 and a far plane of 50000,
            // so 3D scene coordinates are expected to lie in that depth range.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
            MathHelper.PiOver4/2, device.Viewport.AspectRatio, 10.0f, 50000.0f);
        }

        /// <summary>
        /// A reused scratch colour, so that clearing each frame does not build a new Color.
        /// </summary>
        private Color Clear3d_color = new Color();

        /// <summary>
        /// Takes a packed 0xRRGGBBAA value and clears the colour target and the depth buffer,
        /// setting depth to 1.
        /// </summary>
        public void Clear3d(uint color_rgba)
        {
            ColorInit(ref Clear3d_color, color_rgba);

            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Clear3d_color, 1, 0);
            // XNA's SpriteBatch turns depth testing off and does not restore it under
            // SaveStateMode.None, so it is turned back on here before 3D drawing.
            device.RenderState.DepthBufferEnable = true;
        }

        public void LoadTexture(int id, string resource_name)
        {
            texture[id] = main_prg.Content.Load<Texture2D>(resource_name);
        }

        /// <summary>
        /// The effect field must already be set; each mesh part gets its own clone, so the
        /// parameters DrawModel sets on one mesh do not overwrite another's.
        /// </summary>
        public void LoadModel(int id, string assetName)
        {
            model[id] = main_prg.Content.Load<Model>(assetName);

            foreach (ModelMesh mesh in model[id].Meshes)
                foreach (ModelMeshPart meshpart in mesh.MeshParts)
                    meshpart.Effect = effect.Clone(device);
        }

        /// <summary>
        /// FrontToBack sorting orders sprites by layer depth; the sprite calls here pass depth 0,
        /// so the order among them is left to the sort.
        /// </summary>
        public void SpriteDrawBegin(ref Matrix m)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None, m);
        }
        public void SpriteDrawBegin()
        {
            SpriteDrawBegin(ref spriteBatch_scalingmatrix);
        }
        public void SpriteDrawEnd()
        {
            spriteBatch.End();
        }

        /// <summary>
        /// Scratch vectors reused by the Text methods so that they do not allocate on each call.
        /// </summary>
        Vector2 Text_Pos = new Vector2();
        Vector2 Text_RotOrigin = new Vector2(0, 0);

        /// <summary>
        /// Unpacks 0xRRGGBBAA into the colour, for example 0xFF000080 gives R=255, G=0, B=0 and
        /// A=128.
        /// </summary>
        public void ColorInit(ref Color c, uint color_rgba)
        {
            c.R = (byte)( (color_rgba & 0xFF000000) >> 24 );
            c.G = (byte)( (color_rgba & 0x00FF0000) >> 16 );
            c.B = (byte)( (color_rgba & 0x0000FF00) >> 8 );
            c.A = (byte)(color_rgba & 0x000000FF);
        }

        public void Text(int id_font, string sText, int MainX, int MainY, int flag, Color c, int angle_deg)
        {
            Text_Pos.X = MainX;
            Text_Pos.Y = MainY;

            
            spriteBatch.DrawString(font[id_font], sText, Text_Pos, c,
                MathHelper.ToRadians(angle_deg), Text_RotOrigin, 1.0f, SpriteEffects.None, 0.0f);
        }
        public void Text(int id_font, string sText, int MainX, int MainY, int flag, Color c)
        {
            Text_Pos.X = MainX;
            Text_Pos.Y = MainY;

            spriteBatch.DrawString(font[id_font], sText, Text_Pos, c);
        }
        /// <summary>
        /// Rotating by pi about the top-left origin while flipping both axes keeps the glyphs
        /// upright, but places the string to the left of MainX, so that MainX acts as its right
        /// edge.
        /// </summary>
        public void TextRight(int id_font, string sText, int MainX, int MainY, int flag, Color c)
        {
            Text_Pos.X = MainX;
            Text_Pos.Y = MainY;
            spriteBatch.DrawString(font[id_font], sText, Text_Pos, c,
                MathHelper.Pi, Text_RotOrigin, 1.0f, SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally, 0.0f);
        }

        /// <summary>
        /// Truncates the measured width to whole pixels.
        /// </summary>
        public int TextWidth(int id_font, string InText, int extra_spacing)
        {
            return (int)font[id_font].MeasureString(InText).X;
        }

        /// <summary>
        /// A negative source_x means the whole texture is drawn; otherwise the source rectangle
        /// selects a region, which is stretched to the target rectangle.
        /// </summary>
        public void DrawSpriteCropped(int id, int target_x, int target_y, int target_w, int target_h, 
            int source_x, int source_y, int source_w, int source_h, uint color_rgba, float angle, int flag)
        {
            // An unloaded texture id draws nothing rather than failing.
            if (texture[id] == null)
                return;
            SpriteDraw_targetrect.X = target_x;
            SpriteDraw_targetrect.Y = target_y;
            SpriteDraw_targetrect.Width = target_w;
            SpriteDraw_targetrect.Height = target_h;
            ColorInit(ref SpriteDraw_color, color_rgba);

            // The fast path for an unflipped, unrotated draw of the whole texture; this path
            // ignores angle.
            if ((flag == 0) && (source_x < 0))
            {
                spriteBatch.Draw(texture[id], SpriteDraw_targetrect, SpriteDraw_color);
                return;
            }   

            SpriteEffects Se = SpriteEffects.None;

            if ((flag & DRAW_SPRITE_FLIP_VERTICAL) != 0)
                Se |= SpriteEffects.FlipVertically;
            if ((flag & DRAW_SPRITE_FLIP_HORIZONTAL) != 0)
                Se |= SpriteEffects.FlipHorizontally;

            Vector2 RefOrigin = Vector2.Zero;

            // The origin is given in source pixels, so with the centre flag the point (target_x,
            // target_y) becomes the sprite's centre and the pivot of its rotation.
            if ((flag & DRAW_SPRITE_USE_CENTER_AS_REFERENCE) != 0)
            {
                // The origin counts from the drawn part's corner: the whole texture or the source.
                RefOrigin = (source_x < 0)
                    ? new Vector2(texture[id].Width / 2.0f, texture[id].Height / 2.0f)
                    : new Vector2(source_w / 2.0f, source_h / 2.0f);
            }
            
            if (source_x < 0)
            {
                spriteBatch.Draw(texture[id], SpriteDraw_targetrect, null, SpriteDraw_color,
                    angle, RefOrigin, Se, 0);
                return;
            }
            SpriteDraw_sourcerect.X = source_x;
            SpriteDraw_sourcerect.Y = source_y;
            SpriteDraw_sourcerect.Width = source_w;
            SpriteDraw_sourcerect.Height = source_h;
            spriteBatch.Draw(texture[id], SpriteDraw_targetrect, SpriteDraw_sourcerect, SpriteDraw_color,
                 angle, RefOrigin, Se, 0);
        }
        /// <summary>
        /// Scratch rectangles and colour shared by the sprite calls and overwritten on every draw.
        /// </summary>
        private Rectangle SpriteDraw_targetrect = new Rectangle(0, 0, 0, 0);
        private Rectangle SpriteDraw_sourcerect = new Rectangle(0, 0, 0, 0);
        private Color SpriteDraw_color = new Color(255, 255, 255, 255);

        /// <summary>
        /// Draws the whole texture without rotation, through the -1 source values.
        /// </summary>
        public void DrawSprite(int id, int x, int y, int width, int height, uint color_rgba, int flag)
        {
            DrawSpriteCropped(id, x, y, width, height, -1, -1, -1, -1, color_rgba, 0, flag);
        }

        /// <summary>
        /// Unlike DrawSpriteCropped, these sizes throw a NullReferenceException for an id that has
        /// no texture loaded.
        /// </summary>
        public int GetSpriteHeight(int id)
        {
            return texture[id].Height;
        }
        public int GetSpriteWidth(int id)
        {
            return texture[id].Width;
        }

        /// <summary>
        /// Prepares the shared effect for DrawRectVertexBuffer; the effect must define the
        /// "Textured" technique and the xWorld, xView, xProjection, xTexture and xAlpha parameters.
        /// </summary>
        public void SetEffectParams(float x, float y, float z, float scale_x, float scale_y, float scale_z, float angle,
            int id_texture, float alpha)
        {
            effect.CurrentTechnique = effect.Techniques["Textured"];
            // XNA multiplies row vectors, so the scale is applied first, then the rotation about
            // Z, then the translation.
            effect.Parameters["xWorld"].SetValue(
                  Matrix.CreateScale(scale_x, scale_y, scale_z) * Matrix.CreateRotationZ(angle)
                * Matrix.CreateTranslation(x, y, z));
            effect.Parameters["xView"].SetValue(viewMatrix);
            effect.Parameters["xProjection"].SetValue(projectionMatrix);
            effect.Parameters["xTexture"].SetValue(texture[id_texture]);
            effect.Parameters["xAlpha"].SetValue(alpha);
        }

        /// <summary>
        /// Uses the per-mesh-part effect clones made by LoadModel, not the shared effect field.
        /// </summary>
        public void DrawModel(int id_model, ref Matrix worldMatrix, int id_texture, ref Vector3 light, float alpha)
        {
            Model drawn_model = model[id_model];

            // This array is allocated on every call; it holds each bone's absolute transform, so
            // that meshes under nested bones are placed correctly.
            Matrix[] transforms = new Matrix[drawn_model.Bones.Count];
            drawn_model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in drawn_model.Meshes)
            {
                // Meshes named "SeeThru" are skipped and never drawn.
                if (!mesh.Name.Equals("SeeThru"))
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.CurrentTechnique = effect.Techniques["Textured"];
                        // A zero light vector, such as no_light, turns lighting off; any other
                        // vector is used as the light direction.
                        if (light.X == 0 && light.Y == 0 && light.Z == 0)
                            effect.Parameters["xEnableLighting"].SetValue(false);
                        else
                        {
                            effect.Parameters["xEnableLighting"].SetValue(true);
                            effect.Parameters["xLightDirection"].SetValue(light);
                        }

                        // The mesh's bone transform is applied first, then the caller's world
                        // matrix places the whole model.
                        effect.Parameters["xWorld"].SetValue(transforms[mesh.ParentBone.Index] * worldMatrix);
                        effect.Parameters["xView"].SetValue(viewMatrix);
                        effect.Parameters["xProjection"].SetValue(projectionMatrix);
                        effect.Parameters["xTexture"].SetValue(texture[id_texture]);
                        effect.Parameters["xAlpha"].SetValue(alpha);
                    }
                    mesh.Draw();
                }
            }
        }
        public void DrawModel(int id_model, float x, float y, float z, int id_texture, ref Vector3 light, float alpha)
        {
            Matrix M = Matrix.CreateTranslation(x, y, z);
            DrawModel(id_model, ref M, id_texture, ref light, alpha);
        }

        /// <summary>
        /// Draws nRect quads from the buffer, each made of 4 vertices, with whatever parameters the
        /// shared effect holds, so SetEffectParams or the next overload must set them first.
        /// </summary>
        public void DrawRectVertexBuffer(ref VertexBuffer vb, int nRect)
        {
            if (vb == null)
                return;
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.VertexDeclaration = texturedVertexDeclaration;
                {
                    // Quad j starts at vertex j*4 and is drawn as a two-triangle strip; for
                    // example, quad 2 uses vertices 8 to 11.
                    device.Vertices[0].SetSource(vb, 0, VertexPositionTexture.SizeInBytes);
                    for (int j = 0; j < nRect; j++)
                        device.DrawPrimitives(PrimitiveType.TriangleStrip, j * 4, 2);
                }
                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// Sets the world transform with one uniform scale and the rotation angle, then draws the
        /// quads.
        /// </summary>
        public void DrawRectVertexBuffer(ref VertexBuffer vb, float x, float y, float z,
            float scale, float angle, int id_texture, float alpha, int nRect)
        {
            SetEffectParams(x, y, z, scale, scale, scale, angle, id_texture, alpha);
            DrawRectVertexBuffer(ref vb, nRect);
        }
        public void DrawRectVertexBuffer(int id, float x, float y, float z,
            float scale, float angle, int id_texture, float alpha)
        {
            DrawRectVertexBuffer(ref vtx_buff[id], x, y, z, scale, angle, id_texture, alpha, 1);
        }

        /// <summary>
        /// Builds one quad in a plane of constant z, with texture coordinates covering the whole
        /// texture from 0 to 1.
        /// </summary>
        private VertexBuffer CreateXYRectVertexBuffer(int x1, int y1, int x2, int y2, int z)
        {
            VertexBuffer vb;
            List<VertexPositionTexture> vertices = new List<VertexPositionTexture>();
            // The vertex order (x1,y1), (x1,y2), (x2,y1), (x2,y2) forms a triangle strip of two
            // triangles that covers the rectangle.
            vertices.Add(new VertexPositionTexture(new Vector3(x1, y1, z), new Vector2(0f, 0f)));
            vertices.Add(new VertexPositionTexture(new Vector3(x1, y2, z), new Vector2(0f, 1f)));
            vertices.Add(new VertexPositionTexture(new Vector3(x2, y1, z), new Vector2(1f, 0f)));
            vertices.Add(new VertexPositionTexture(new Vector3(x2, y2, z), new Vector2(1f, 1f)));

            vb = new VertexBuffer(device, vertices.Count * VertexPositionTexture.SizeInBytes, BufferUsage.WriteOnly);
            vb.SetData(vertices.ToArray());
            return vb;
        }

        public void CreateXYRectVertexBuffer(int id, int x1, int y1, int x2, int y2, int z)
        {
            vtx_buff[id] = CreateXYRectVertexBuffer(x1, y1, x2, y2, z);
        }

        /// <summary>
        /// Like the XY version, but the quad lies flat at height y in the XZ plane, and the caller
        /// chooses the texture coordinate range.
        /// </summary>
        private VertexBuffer CreateXZRectVertexBuffer(float x1, float z1, float x2, float z2, float y,
            float u1, float v1, float u2, float v2)
        {
            VertexBuffer vb;
            List<VertexPositionTexture> vertices = new List<VertexPositionTexture>();
            vertices.Add(new VertexPositionTexture(new Vector3(x1, y, z1), new Vector2(u1, v1)));
            vertices.Add(new VertexPositionTexture(new Vector3(x1, y, z2), new Vector2(u1, v2)));
            vertices.Add(new VertexPositionTexture(new Vector3(x2, y, z1), new Vector2(u2, v1)));
            vertices.Add(new VertexPositionTexture(new Vector3(x2, y, z2), new Vector2(u2, v2)));

            vb = new VertexBuffer(device, vertices.Count * VertexPositionTexture.SizeInBytes, BufferUsage.WriteOnly);

            vb.SetData(vertices.ToArray());
            return vb;
        }
        public void CreateXZRectVertexBuffer(int id, float x1, float z1, float x2, float z2, float y,
            float u1, float v1, float u2, float v2)
        {
            vtx_buff[id] = CreateXZRectVertexBuffer(x1, z1, x2, z2, y, u1, v1, u2, v2);
        }

        /// <summary>
        /// Returns a value from 0 to Bound-1.
        /// </summary>
        public int Rand(int Bound)
        {
            if (rand == null)
                return 0;
            return rand.Next(Bound);
        }

        public void SetRandSeed(int seed) {
            rand = new Random(seed);
        }

        /// <summary>
        /// Returns milliseconds from the system tick count minus all time spent paused; during a
        /// pause the value stays at the moment the pause began.
        /// </summary>
        public long CurrentTime()
        {
            if (!Pause)
                return (System.Environment.TickCount - CurrentTimeOffset);
            else
                return PauseStartTime;
        }

        /// <summary>
        /// A second call during a pause does nothing, so the first pause time is kept.
        /// </summary>
        public void ActivatePause()
        {
            if (!Pause)
            {
                PauseStartTime = CurrentTime();
                Pause = true;
            }
        }
        public void DeActivatePause()
        {
            if (Pause)
            {
                // Pause must be cleared first, so that CurrentTime returns the live time; for
                // example, a pause begun at 5000 with offset 0 and ended at tick 8000 adds 3000 to
                // the offset, and time resumes at 5000.
                Pause = false;
                CurrentTimeOffset += (CurrentTime() - PauseStartTime);
            }
        }

        public void InitMathFunc()
        {
        }

        /// <summary>
        /// Returns 0 when k/threshold truncates to 0, and otherwise its sign; for example, k=5 and
        /// threshold=10 give 0, while k=-25 gives -1.
        /// </summary>
        public int Threshold(float k, float threshold)
        {
            return Math.Sign((int)(k / threshold));
        }

        public float Clamp(float k, float min, float max)
        {
            if (k < min)
                return min;
            if (k > max)
                return max;
            return k;
        }

 /// <summary>
 /// Approximates atan in degrees for a ratio t from 0 to 100 (tan times 100); t=0 gives 0 and t=100
 /// gives 27420/602, which truncates to 45.
 /// </summary>
 private int aTan_FirstOctet(int t) {
            return (120 + 373 * t - t * t) / 602;
}


/// <summary>
/// Integer angle in degrees, from 0 to 359, of the vector (c, s); the axis cases are handled first
/// so that the divisions below never divide by zero.
/// </summary>
public int aTan(int c, int s) {
    if (c == 0) {
        if (s <= 0) {
            return 270;
        }
        return 90;
    }
    if (s == 0) {
        if (c <= 0) {
            return 180;
        } else {
            return 0;
        }
    }
    int angle;
    int u = System.Math.Abs(s);
    int w = System.Math.Abs(c);
    // The approximation is applied only to ratios up to 1; steeper vectors use the complement, so
    // c=100 and s=100 give 90 minus 45, which is 45.
    if (w > u) {
        angle = aTan_FirstOctet(100 * u / w);
    } else {
        angle = 90 - aTan_FirstOctet(100 * w / u);
    }
    // The quadrant is mirrored: c=-100 and s=100 give 135, and c=100 and s=-100 give 315.
    if (c < 0) {
        angle = 180 - angle;
    }
    if (s < 0 && angle != 0) {
        angle = 360 - angle;
    }
    return angle;
}

/// <summary>
/// The integer square root, found by Newton iteration on i-1; a negative input throws.
/// </summary>
public int Sqrt(long i) {
    if (i < 0) {
        throw new System.ArithmeticException();
    }
    if (i < 3) {
        return 1;
    }
    i--;
    long s = i;
    long w = 0;
    while (s != w) {
        w = s;
        // Shift has lower precedence than addition, so this is (w + i/w + 1) halved; for i=16 the
        // iteration runs 15, 8, 5, 4, 4 and returns 4.
        s = w + i / w + 1 >> 1;
    }
    return (int) s;
}
/// <summary>
/// Returns the cosine times 100, truncated toward zero, for angles from 0 to 359; for example,
/// Cos(0) is 100 and Cos(180) is -100.
/// </summary>
public int Cos(int angle) {
	if (angle >= 360 || angle < 0) {
		//Shouldn't happen..
		return 0;
	}
	return (int) (System.Math.Cos(MathHelper.ToRadians(angle)) * 100);
}
public int Sin(int angle) {
	if (angle >= 360 || angle < 0) {
		//Shouldn't happen...
		return 0;
	}
	// sin(a) equals cos(a-90), wrapped into 0 to 359; for example, Sin(90) becomes Cos(0), which
	// is 100.
	angle -= 90;
	if (angle < 0) {
		angle += 360;
	}
	return Cos(angle);
}

        /// <summary>
        /// Works on exactly the first 16 bytes, so both arrays must hold at least 16 or an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        private byte[] XORArrays(byte[] a, byte[] b)
        {
            byte[] OutputArray = new byte[16];
            for (int i = 0; i < 16; i++)
                OutputArray[i] = (byte)(a[i] ^ b[i]);
            return OutputArray;
        }

        private bool GetBit(byte[] a, int byte_selected, int bit_selected)
        {
            int mask = (1 << bit_selected);
            return ((a[byte_selected] & mask) != 0);
        }

        private void SetBit(byte[] a, int byte_selected, int bit_selected, bool value)
        {
            if (value)
                a[byte_selected] |= (byte)(1 << bit_selected);
            else
                a[byte_selected] &= (byte)(~(1 << bit_selected));
        }
        /// <summary>
        /// Exchanges bit pairs between bytes of a 16-byte block: bit k%8 of byte i with bit i%8 of
        /// byte k, for every k below i.
        /// </summary>
        private void SwapBits(byte[] a)
        {
            for (int i, j = 0; j <= 8; j += 8)
            {
                for (i = j; i < j + 8; i++)
                {
                    for (int k = 0; k < i; k++)
                    {
                        bool temp = GetBit(a,i,k%8);
                        SetBit(a, i, k % 8, GetBit(a, k, i % 8));
                        SetBit(a, k, i % 8, temp);
                    }
                }
            }
        }

        /// <summary>
        /// ASCIIEncoding turns characters outside ASCII into '?'.
        /// </summary>
        public void Crypto_Init(string keyA, string keyB)
        {
            crypto_keyA = ascii_encoder.GetBytes(keyA);
            crypto_keyB = ascii_encoder.GetBytes(keyB);
        }

        /// <summary>
        /// XORs with key A, exchanges bits, then XORs with key B; the input must be at least 16
        /// bytes, and only 16 are kept.
        /// </summary>
        public byte[] Crypto_Encrypt(byte[] text_bytes)
        {
            byte[] inter = XORArrays(text_bytes, crypto_keyA);
            SwapBits(inter);
            return XORArrays(inter, crypto_keyB);
        }
        public byte[] Crypto_Encrypt(string PlainText)
        {
            return Crypto_Encrypt(ascii_encoder.GetBytes(PlainText));
        }
        /// <summary>
        /// Applies the encryption steps in reverse key order, B first and A last, and always
        /// returns a 16-character string.
        /// </summary>
        public string Crypto_Decrypt(byte[] CypherText)
        {
            byte[] inter = XORArrays(CypherText, crypto_keyB);
            SwapBits(inter);
            byte[] output = XORArrays(inter, crypto_keyA);
            return ascii_encoder.GetString(output, 0, 16);
        }
       
    }
}
