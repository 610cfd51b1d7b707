using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace testBallGame1
{
    class BloomTexClass
    {
        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;
        GraphicsDeviceManager graphics;
       

        // The current settings object.
        BloomSettings settings = new BloomSettings(
            "SubtleGlow", 0.5f, 3, 0.8f, 0.8f, 1, 1);

        public BloomTexClass(Effect beEFF, Effect bcEFF, Effect gbEff, GraphicsDeviceManager inGraphics)
        {
            bloomExtractEffect = beEFF;
            bloomCombineEffect = bcEFF;
            gaussianBlurEffect = gbEff;
            graphics = inGraphics;
            PresentationParameters pp = graphics.GraphicsDevice.PresentationParameters;

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;
            // Bloom works at half resolution. With integer division, 1280x720 gives 640x360 and an
            // odd width of 1025 gives 512.
            width /= 2;
            height /= 2;

            renderTarget1 = new RenderTarget2D(graphics.GraphicsDevice, width, height, false, format, DepthFormat.None);
            renderTarget2 = new RenderTarget2D(graphics.GraphicsDevice, width, height, false, format, DepthFormat.None);
          

            
        }

        public void GetDrawBgTex(SpriteBatch spriteBatch,Texture2D baseTex)
        {
            // Pass 1: draw the scene into rendertarget 1, using a
            // shader that extracts only the brightest parts of the image.
            
            graphics.GraphicsDevice.SetRenderTarget(renderTarget1);
            graphics.GraphicsDevice.Clear(Color.Transparent);

            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(settings.BloomThreshold);
            DrawFullscreenQuad(baseTex, renderTarget1.Width, renderTarget1.Height,bloomExtractEffect,spriteBatch);

            // Pass 2: draw from rendertarget 1 into rendertarget 2,
            // using a shader to apply a horizontal gaussian blur filter.
            
            graphics.GraphicsDevice.SetRenderTarget(renderTarget2);
            graphics.GraphicsDevice.Clear(Color.Transparent);

            // One texel step in X for the horizontal pass. The vertical pass uses 1/height in Y
            // instead.
            SetBlurEffectParameters(1.0f / renderTarget1.Width, 0);

            DrawFullscreenQuad(renderTarget1, renderTarget2.Width, renderTarget2.Height, gaussianBlurEffect,spriteBatch);
            


            // Pass 3: draw from rendertarget 2 back into rendertarget 1,
            // using a shader to apply a vertical gaussian blur filter.
            graphics.GraphicsDevice.SetRenderTarget(renderTarget1);
            graphics.GraphicsDevice.Clear(Color.Transparent);

            SetBlurEffectParameters(0, 1.0f / renderTarget1.Height);

            DrawFullscreenQuad(renderTarget2, renderTarget1.Width, renderTarget1.Height,gaussianBlurEffect,spriteBatch);
            

            // Pass 4: draw both rendertarget 1 and the original scene
            // image back into the main backbuffer, using a shader that
            // combines them to produce the final bloomed result.
            EffectParameterCollection parameters = bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(settings.BaseSaturation);

            // baseTex goes in texture slot 1 because SpriteBatch binds the drawn texture,
            // renderTarget1, to slot 0.
            graphics.GraphicsDevice.Textures[1] = baseTex;
            
            graphics.GraphicsDevice.SetRenderTarget(null);
            graphics.GraphicsDevice.Clear(Color.White);
            // Doubling the half size gives the back buffer size only for even dimensions. An odd
            // width of 1025 yields 1024.
            DrawFullscreenQuad(renderTarget1,renderTarget1.Width*2,renderTarget1.Height*2,bloomCombineEffect,spriteBatch);
        }

        /// helper for drawing a texture into a rendertarget
        void DrawFullscreenQuad(Texture2D texture, int width, int height,
                                Effect effect,SpriteBatch spriteBatch)
        {
            // Opaque blending overwrites the target, so earlier contents do not mix in.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
        }

        void SetBlurEffectParameters(float dx, float dy)
        {
            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;

            weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            // Indices up to 2*(sampleCount/2) are written, so the effect's array needs an odd
            // length. A length of 15 gives 7 tap pairs.
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = Vector2.Zero;

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                // Index 0 is the centre. Pair i fills 2i+1 for the positive side and 2i+2 for the
                // negative side.
                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly half way between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                // Offsets run 1.5, 3.5, 5.5 texels and so on. With 7 pairs, the last tap sits at
                // 13.5 texels.
                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // Dividing by the total keeps overall brightness unchanged. For example, weights
                // 1, 0.5, 0.5 become 0.5, 0.25, 0.25.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        // Computes a gaussian distribution weight for the given sample position.
        float ComputeGaussian(float n)
        {
            float blurAmount = settings.BlurAmount;

            // The leading factor is the same for every n and cancels in the normalisation, so only
            // the exp term shapes the curve. With BlurAmount 3, n=1 gives about 0.95 of the centre
            // weight and n=3 about 0.61.
            return  (float)(1.0 / Math.Sqrt(2 * Math.PI * blurAmount) *
                           Math.Exp(-(n * n) / (2 * blurAmount * blurAmount)));

        }
    }
}
