/*
 * Captures what a set of cameras render into a Texture2D, optionally blurred. Every overload ends
 * in one of two core methods that take a camera array and a texture. Overloads without cameras use
 * Camera.allCameras, single-camera overloads wrap the camera in an array, and overloads given a
 * width and height first create a new texture of that size. The core methods render each camera
 * into one temporary render texture sized to the texture, then restore each camera's own target.
 * They then read the active render texture back into the texture and release the temporary.
 */
namespace Toolbox.CameraTools
{
    using UnityEngine;

    public static class ScreenGrabber
    {
        public static Texture2D Grab(int width, int height)
        {
            // The constructor only fixes the capture size, since the read-back overwrites the
            // pixels.
            var texture = new Texture2D(width, height);

            Grab(Camera.allCameras, ref texture);

            return texture;
        }

        public static Texture2D Grab(Camera camera, int width, int height)
        {
            var texture = new Texture2D(width, height);

            Grab(new[] { camera }, ref texture);

            return texture;
        }

        public static Texture2D Grab(Camera[] cameras, int width, int height)
        {
            var texture = new Texture2D(width, height);

            Grab(cameras, ref texture);

            return texture;
        }

        public static void Grab(ref Texture2D texture)
        {
            Grab(Camera.allCameras, ref texture);
        }

        public static void Grab(Camera camera, ref Texture2D texture)
        {
            Grab(new[] { camera }, ref texture);
        }

        /// <summary>
        /// The texture must already exist. Its width and height set the capture size, and it is
        /// filled in place rather than replaced.
        /// </summary>
        public static void Grab(Camera[] cameras, ref Texture2D texture)
        {
            int width = texture.width;
            int height = texture.height;

            // The zero argument requests no depth buffer for the temporary.
            var renderTexture = RenderTexture.GetTemporary(width, height, 0);

            // ReadPixels reads from the active render texture, so this temporary must be active
            // when the pixels are read back below.
            RenderTexture.active = renderTexture;

            // Cameras render in array order into the same target, so their output combines
            // according to each camera's clear settings.
            for (int i = 0; i < cameras.Length; i++)
            {
                var camera = cameras[i];
                var cameraRenderTexture = camera.targetTexture;

                camera.targetTexture = renderTexture;
                camera.Render();
                // Restoring the previous target keeps each camera rendering where it did before
                // the grab.
                camera.targetTexture = cameraRenderTexture;
            }

            // Copies width by height pixels from the lower-left corner of the active render
            // texture to the texture's origin.
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            // Uploads the pixels without recomputing mipmaps.
            texture.Apply(false);

            // Resets the active target before the temporary is handed back to the pool.
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);
        }

        public static Texture2D GrabWithBlur(int width, int height, float strength, int iterations)
        {
            var texture = new Texture2D(width, height);

            GrabWithBlur(Camera.allCameras, ref texture, strength, iterations);

            return texture;
        }

        public static Texture2D GrabWithBlur(Camera camera, int width, int height, float strength, int iterations)
        {
            var texture = new Texture2D(width, height);

            GrabWithBlur(new[] { camera }, ref texture, strength, iterations);

            return texture;
        }

        public static Texture2D GrabWithBlur(Camera[] cameras, int width, int height, float strength, int iterations)
        {
            var texture = new Texture2D(width, height);

            GrabWithBlur(cameras, ref texture, strength, iterations);

            return texture;
        }

        public static void GrabWithBlur(ref Texture2D texture, float strength, int iterations)
        {
            GrabWithBlur(Camera.allCameras, ref texture, strength, iterations);
        }

        public static void GrabWithBlur(Camera camera, ref Texture2D texture, float strength, int iterations)
        {
            GrabWithBlur(new[] { camera }, ref texture, strength, iterations);
        }

        /// <summary>
        /// Performs the same capture as Grab, then runs the given number of passes, each a vertical
        /// then a horizontal blur using strength as the shaders' _Blur value. Zero iterations give
        /// an unblurred capture.
        /// </summary>
        public static void GrabWithBlur(Camera[] cameras, ref Texture2D texture, float strength, int iterations)
        {
            // Shader.Find only finds shaders included in the build. If either shader is missing, a
            // warning is logged and the texture is left untouched.
            Shader verticalBlurShader = Shader.Find("Custom/SH_VerticalBlur");
            Shader horisontalBlurShader = Shader.Find("Custom/SH_HorisontalBlur");

            if (verticalBlurShader == null || horisontalBlurShader == null)
            {
                Logger.Warning.Log(null, "ScreenGrabber  You should move 'Custom/SH_VerticalBlur' and 'Custom/SH_HorisontalBlur' shaders to 'Resources' folder");
                return;
            }

            Material verticalBlurMaterial = new Material(verticalBlurShader);
            Material horisontalBlurMaterial = new Material(horisontalBlurShader);
            verticalBlurMaterial.SetFloat("_Blur", strength);
            horisontalBlurMaterial.SetFloat("_Blur", strength);

            int width = texture.width;
            int height = texture.height;

            var renderTexture = RenderTexture.GetTemporary(width, height, 0);
            // Bilinear filtering smooths the samples taken during the blur passes.
            renderTexture.filterMode = FilterMode.Bilinear;
            RenderTexture.active = renderTexture;

            for (int i = 0; i < cameras.Length; i++)
            {
                var camera = cameras[i];
                var cameraRenderTexture = camera.targetTexture;

                camera.targetTexture = renderTexture;
                camera.Render();
                camera.targetTexture = cameraRenderTexture;
            }

            // Each pass holds at most two temporaries. It blits into a fresh one and releases the
            // source, so renderTexture always holds the latest output.
            for (int i = 0; i < iterations; i++)
            {
                RenderTexture renderTexture2 = RenderTexture.GetTemporary(width, height, 0);
                renderTexture2.filterMode = FilterMode.Bilinear;
                Graphics.Blit(renderTexture, renderTexture2, verticalBlurMaterial);

                RenderTexture.ReleaseTemporary(renderTexture);
                renderTexture = renderTexture2;

                renderTexture2 = RenderTexture.GetTemporary(width, height, 0);
                renderTexture2.filterMode = FilterMode.Bilinear;
                Graphics.Blit(renderTexture, renderTexture2, horisontalBlurMaterial);

                RenderTexture.ReleaseTemporary(renderTexture);
                renderTexture = renderTexture2;
            }

            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply(false);

            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);
        }
    }
}
