/*
 * Keeps one static factory per type argument T; Resolve runs the last registered factory on each
 * call, or returns default(T) when none is registered.
 */
using System;

namespace DependecyInjection
{
	/// <summary>
	/// Service locator like class
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public static class DependencyResolver<T>
	{
		private static Func<T> _getter;

		public static void Register(Func<T> getter)
		{
			_getter = getter;
		}

		public static void Unregister()
		{
			_getter = null;
		}

		public static T Resolve()
		{
			return _getter == null ? default(T) : _getter();
		}
	}
}
