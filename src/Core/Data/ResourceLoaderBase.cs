/*
 * Base for loaders that build a Resource from a manifest entry. As a CustomYieldInstruction, a
 * coroutine can yield on it until IsDone returns true and then read TheResource. Dispose forwards
 * to OnDispose for subclass cleanup.
 */
using System;
using Core.Data.Model;
using UnityEngine;

namespace Core.Data
{
    public abstract class ResourceLoaderBase : CustomYieldInstruction, IDisposable, IResourceLoader
    {
        protected ResourceData _resourceData;

        public ResourceLoaderBase(ResourceData data)
        {
            _resourceData = data;
        }

        public override bool keepWaiting
        {
            get { return !IsDone(); }
        }

        public abstract bool IsDone();

        public virtual float Progress
        {
            get
            {
                // Loaders without progress tracking report as complete.
                return 1;
            }
        }

        public Resource TheResource { get; protected set; }

        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose() { }
    }
}
