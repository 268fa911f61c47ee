/*
 * Concrete subclasses of UnityEvent with zero to four arguments, usable as field types such as
 * KScrollPage.onCurrentPageChanged.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game.UI
{
	public class KComponentEvent : UnityEvent
	{
	}

	public class KComponentEvent<T> : UnityEvent<T>
	{
	}

	public class KComponentEvent<T0, T1> : UnityEvent<T0, T1>
	{
	}

	public class KComponentEvent<T0, T1, T2> : UnityEvent<T0, T1, T2>
	{
	}

	public class KComponentEvent<T0, T1, T2, T3> : UnityEvent<T0, T1, T2, T3>
	{
	}
}
