/*
 * Holds a target through System.WeakReference<T> without keeping it alive: Target gives null once
 * the target is collected, and the explicit casts wrap a target or read one back, with a null
 * wrapper reading as null.
 */
namespace Mimenia.SDK
{
	/// <summary>
	/// Weak reference convertible from and to its target.
	/// </summary>
	public class WeakReference<T> where T : class
	{
		private readonly System.WeakReference<T> reference;

		public WeakReference(T _target)
		{
			reference = new System.WeakReference<T>(_target);
		}

		public T Target
		{
			get
			{
				T target;
				return reference.TryGetTarget(out target) ? target : null;
			}
		}

		public static explicit operator WeakReference<T>(T _target)
		{
			return new WeakReference<T>(_target);
		}

		public static explicit operator T(WeakReference<T> _reference)
		{
			return _reference != null ? _reference.Target : null;
		}
	}
}
