using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TextureManagement
{
    /// <summary>
    /// Renders sprites with an instance of the renderer prefab and keeps them by key. Dispose
    /// releases the renderer instance but keeps the sprites; inside a BeginRendering scope the
    /// instance is kept until the scope ends.
    /// </summary>
    [Serializable]
    public class RenderedTexturesManager<TRenderer> : IDisposable where TRenderer : CameraRendererHelper
    {
        [SerializeField]
        private TRenderer _rendererPrefab;

        [SerializeField]
        private Vector2 _textureSize = new Vector2(256f, 256f);

        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
        private TRenderer _renderer;
        private int _openScopes;

        public IDisposable BeginRendering()
        {
            _openScopes++;
            return new RenderingScope(this);
        }

        /// <summary>
        /// Returns the sprite kept for the key, or renders one after setup has prepared the
        /// renderer; it is kept only with cache. Null when there is no renderer prefab.
        /// </summary>
        public Sprite Fetch(string key, Action<TRenderer> setup, Vector2? pivot = null, bool cache = true)
        {
            Sprite sprite;
            if (_sprites.TryGetValue(key, out sprite) && sprite)
            {
                return sprite;
            }

            sprite = Render(key, setup, pivot ?? new Vector2(0.5f, 0.5f));
            if (cache && sprite != null)
            {
                _sprites[key] = sprite;
            }
            return sprite;
        }

        public void EnsureSpriteRendered(string key, Action<TRenderer> setup)
        {
            Fetch(key, setup);
        }

        public void ClearCache()
        {
            _sprites.Clear();
        }

        /// <summary>
        /// Drops the sprites whose key matches a file-style pattern: '*' is any text, '?' one
        /// character, and a trailing ".*" any extension, e.g. "PlantState*.*".
        /// </summary>
        public void ClearCache(string pattern)
        {
            if (pattern.EndsWith(".*"))
            {
                pattern = pattern.Substring(0, pattern.Length - 2);
            }
            var regex = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$");
            var keys = new List<string>(_sprites.Keys);
            foreach (var key in keys)
            {
                if (regex.IsMatch(key))
                {
                    _sprites.Remove(key);
                }
            }
        }

        public void Dispose()
        {
            if (_openScopes > 0 || _renderer == null)
            {
                return;
            }
            Object.Destroy(_renderer.gameObject);
            _renderer = null;
        }

        private Sprite Render(string key, Action<TRenderer> setup, Vector2 pivot)
        {
            if (_renderer == null)
            {
                if (_rendererPrefab == null)
                {
                    Logger.Error.Log(this, "No renderer prefab to render " + key);
                    return null;
                }
                _renderer = Object.Instantiate(_rendererPrefab);
            }

            var width = (int) _textureSize.x;
            var height = (int) _textureSize.y;
            var target = RenderTexture.GetTemporary(width, height, 24);
            var camera = _renderer.GetComponentInChildren<Camera>();
            if (camera != null)
            {
                camera.targetTexture = target;
            }

            if (setup != null)
            {
                setup(_renderer);
            }
            _renderer.ExecuteRender();

            var texture = new Texture2D(width, height) { name = key };
            RenderTexture.active = target;
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply(false);
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(target);

            return Sprite.Create(texture, new Rect(0, 0, width, height), pivot);
        }

        private class RenderingScope : IDisposable
        {
            private RenderedTexturesManager<TRenderer> _manager;

            public RenderingScope(RenderedTexturesManager<TRenderer> manager)
            {
                _manager = manager;
            }

            public void Dispose()
            {
                if (_manager == null)
                {
                    return;
                }
                _manager._openScopes--;
                _manager.Dispose();
                _manager = null;
            }
        }
    }
}
