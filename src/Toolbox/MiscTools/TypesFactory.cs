/*
 * Maps a key type to a constructor for a concrete TTarget. RegisterType stores the factory in
 * Link<TKey>'s static field, which exists once per TTarget and TKey pair. Registering the same key
 * again replaces the factory, and Create returns null for unregistered keys.
 */
using System;
using UnityEngine;

namespace Toolbox.MiscTools
{
	public static class TypesFactory<TTarget> where TTarget : class
	{
		public static void RegisterType<TKey, TTargetFinal>() where TTargetFinal : class, TTarget, new()
		{
			Func<TTarget> activator = () => new TTargetFinal();

			Link<TKey>.Activator = activator;
		}

		public static TTarget Create<TKey>()
		{
			var activator = Link<TKey>.Activator;
			if (activator != null)
			{
				return activator();
			}

			return null;
		}

		private static class Link<TParam>
		{
			public static Func<TTarget> Activator;
		}
	}
}
