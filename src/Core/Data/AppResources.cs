/*
 * Singleton that survives scene loads and owns one AppResourceManager, created in Init with the
 * embedded resource manager as its fallback. Init(int) only stamps the manifest version and needs
 * that earlier Init. Cleanup empties the registry, while Dispose and OnDestroying dispose the
 * manager, and Dispose also destroys the GameObject.
 */
using System;
using UnityEngine;

namespace Core.Data
{
    public class AppResources : MonoSingleton<AppResources>
    {
        private AppResourceManager _resourceManager;

        public AppResources() : base()
        {
        }

        public IResourceManager ResourceManager
        {
            get { return _resourceManager; }
        }

        public override void Init()
        {
            base.Init();

            // DontDestroyOnLoad is applied only in play mode.
            if (Application.isPlaying)
            {
                DontDestroyOnLoad(gameObject);
            }

            _resourceManager = new AppResourceManager();
            _resourceManager.Init(EmbeddedResourcesManager.Create());
        }

        public void Init(int contentVersion)
        {
            if (_resourceManager == null)
            {
                // Thrown when the parameterless Init has not created the manager yet.
                throw new ObjectDisposedException(name);
            }

            _resourceManager.ManifestVersion = contentVersion;
        }

        public void Dispose()
        {
            DisposeResourceManager();
            Destroy(gameObject);
        }

        public void Cleanup()
        {
            if (_resourceManager != null)
                _resourceManager.UnRegisterAll();
        }

        protected override void OnDestroying()
        {
            DisposeResourceManager();
        }

        private void DisposeResourceManager()
        {
            if (_resourceManager != null)
            {
                _resourceManager.Dispose();
            }
        }
    }
}
