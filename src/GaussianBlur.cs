/*
 * Blurs a texture with a separable Gaussian filter on the GPU. ComputeKernel builds normalized
 * weights for a given radius, ComputeOffsets turns that same radius into per-sample
 * texture-coordinate steps, and PerformGaussianBlur runs the loaded effect twice: horizontally
 * into the first render target, then vertically into the second. The kernel and offsets must be
 * computed, in that order, before blurring, because the offset arrays are sized from the stored
 * radius and the shader reads both arrays together.
 */
namespace BorderDash {
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

    public class GaussianBlur {

        private int radius;

        private float amount;

        private float sigma;

        private float[] kernel;

        private Vector2[] offsetsHoriz;

        private Vector2[] offsetsVert;

        Game game;
        Effect effect;

        public int Radius {
            get { return radius; }
        }

        public float Amount {
            get { return amount; }
        }

        public float Sigma {
            get { return sigma; }
        }

        public float[] Kernel {
            get { return kernel; }
        }

        public Vector2[] TextureOffsetsX {
            get { return offsetsHoriz; }
        }

        public Vector2[] TextureOffsetsY {
            get { return offsetsVert; }
        }

        /// <summary>
        /// Leaves game and effect null, so PerformGaussianBlur on an instance built this way always
        /// throws InvalidOperationException.
        /// </summary>
        public GaussianBlur() {
        }

        public GaussianBlur(Game game) {

            // The effect is loaded from "Effects\\GaussianBlur" first; only a ContentLoadException
            // falls back to the root "GaussianBlur" asset, and a failure there propagates.
            this.game = game;

            // Pre-load the blur effect from the effects pipeline processor's assets for easy reference
            try {
                // Game is using the Effects pipeline processor
                effect = game.Content.Load<Effect>("Effects\\GaussianBlur");
            }
            catch (ContentLoadException) {
                // Game is using the the default pipeline processor
                effect = game.Content.Load<Effect>("GaussianBlur");
            }
        }

        /// <summary>
        /// Example: radius 1, amount 1 gives sigma 1 and raw weights proportional to 0.607, 1,
        /// 0.607; after normalizing they become about 0.274, 0.452, 0.274. The array always has
        /// 2*radius+1 entries, indexed by i+radius.
        /// </summary>
        public void ComputeKernel(int blurRadius, float blurAmount) {

            radius = blurRadius;
            amount = blurAmount;

            kernel = new float[radius * 2 + 1];

            // A larger amount narrows the curve, for example radius 4 with amount 2 gives sigma 2.
            sigma = radius / amount;

            float twoSigmaSquare = 2.0f * sigma * sigma;
            // This scale factor is the same for every entry, so the normalization below cancels it
            // out.
            float sigmaRoot = (float) Math.Sqrt(twoSigmaSquare * Math.PI);
            float total = 0.0f;
            float distance = 0.0f;
            int kernelIndex = 0;

            for (int i = -radius; i <= radius; ++i) {
                distance = i * i;
                kernelIndex = i + radius;
                kernel[kernelIndex] = (float) Math.Exp(-distance / twoSigmaSquare) / sigmaRoot;
                total += kernel[kernelIndex];
            }

            // Dividing by the sum makes the weights add to 1, so a blurred area of one flat color
            // keeps that color.
            for (int i = 0; i < kernel.Length; ++i) {
                kernel[i] /= total;
            }
        }
        /// <summary>
        /// Reads the radius stored by ComputeKernel, so the offset arrays match the kernel's length
        /// one for one.
        /// </summary>
        public void ComputeOffsets(float textureWidth, float textureHeight) {

            offsetsHoriz = new Vector2[radius * 2 + 1];
            offsetsVert = new Vector2[radius * 2 + 1];

            int index = 0;
            // One texel in texture-coordinate units; for a width of 1280, sample i = -2 sits at
            // -2/1280 horizontally.
            float xOffset = 1.0f / textureWidth;
            float yOffset = 1.0f / textureHeight;

            for (int i = -radius; i <= radius; ++i) {

                index = i + radius;

                offsetsHoriz[index] = new Vector2(i * xOffset, 0.0f);
                offsetsVert[index] = new Vector2(0.0f, i * yOffset);

            }
        }

        /// <summary>
        /// Returns renderTarget2 itself, so later drawing into that target replaces the blurred
        /// result.
        /// </summary>
        public Texture2D PerformGaussianBlur(Texture2D srcTexture, RenderTarget2D renderTarget1,
                                                RenderTarget2D renderTarget2,
                                                SpriteBatch spriteBatch) {

            if (effect == null) {
                throw new InvalidOperationException("GaussianBlur.fx effect not loaded.");
            }

            Texture2D outputTexture = null;
            Rectangle r1Rect = new Rectangle(0, 0, renderTarget1.Width, renderTarget1.Height);
            Rectangle r2Rect = new Rectangle(0, 0, renderTarget2.Width, renderTarget2.Height);

            // Set render target to renderTarget1
            game.GraphicsDevice.SetRenderTarget(renderTarget1);

            // Clear the back buffer.
            game.GraphicsDevice.Clear(Color.Transparent);

            // Set the technique and shader parameters
            effect.CurrentTechnique = effect.Techniques["GaussianBlur"];
            // The same weights serve both passes; only the source texture and the offset direction
            // change between them.
            effect.Parameters["weights"].SetValue(kernel);
            effect.Parameters["colorMapTexture"].SetValue(srcTexture);
            effect.Parameters["offsets"].SetValue(offsetsHoriz);

            // Start SpriteBatch using custom shader and draw the scene to targetRender1
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, effect);
            // The source is stretched to fill the whole first target, so offsets should be
            // computed for that target's size.
            spriteBatch.Draw(srcTexture, r1Rect, Color.White);
            spriteBatch.End();

            // Set render target to renderTarget2
            game.GraphicsDevice.SetRenderTarget(renderTarget2);

            // Clear the back buffer.
            game.GraphicsDevice.Clear(Color.Transparent);

            // Set texture to renderTarget1 (which stores the horizontal pass)
            outputTexture = renderTarget1;

            // Set shader parameters for extracting vertical samples
            effect.Parameters["colorMapTexture"].SetValue(outputTexture);
            // The vertical pass samples the horizontally blurred target, which gives the full
            // two-dimensional blur.
            effect.Parameters["offsets"].SetValue(offsetsVert);

            // Start custom shader and draw scene to renderTarget2
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, effect);
            spriteBatch.Draw(outputTexture, r2Rect, Color.White);
            spriteBatch.End();

            // Clear the render target
            game.GraphicsDevice.SetRenderTarget(null);
            // Switching back to the back buffer and clearing it leaves the device ready for normal
            // drawing.
            game.GraphicsDevice.Clear(Color.Transparent);

            // Get the vertically-blurred texture
            outputTexture = renderTarget2;

            // Return the blurred texture
            return outputTexture;
        }
    }
}
