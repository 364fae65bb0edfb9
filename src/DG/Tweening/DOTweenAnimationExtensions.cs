/*
 * Adds a type test to any Component: it returns true when the component is a T, which includes
 * subclasses and implemented interfaces.
 */
namespace DG.Tweening
{
    using UnityEngine;
    using UnityEngine.UI;
	public static class DOTweenAnimationExtensions
	{

		public static bool IsSameOrSubclassOf<T>(this Component t)
		{
			return t is T;
		}
	}
}
