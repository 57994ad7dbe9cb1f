/*
 * Abstract base for serialisable references into a city. Subclasses supply BaseType and
 * ResolveCityObject; callers check CanResolve, then ResolveCityObjectAs, which casts with as and
 * yields null on a type mismatch.
 */
using System;
using UnityEngine;

    /// <summary>
    /// Retrieves any object from the city construct.
    /// </summary>
    public abstract class CityObjectIdentifier
    {
        protected abstract object ResolveCityObject(ICityController city);
        protected abstract Type BaseType { get; }

        protected CityObjectIdentifier() { }

        /// <summary>
        /// True when T is BaseType or derives from or implements it; nothing is resolved here.
        /// </summary>
        public bool CanResolve<T>() where T : class
        {
            return BaseType.IsAssignableFrom(typeof(T));
        }

        public T ResolveCityObjectAs<T>(ICityController city) where T : class
        {
            return ResolveCityObject(city) as T;
        }
    }
