/*
 * Extension helpers: null-safe raising of the two event delegate types, list removal in constant
 * time at the cost of order, an index swap, and get-or-add for components.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void Event<T>(T arg);
public delegate void Event<T1, T2>(T1 arg1, T2 arg2);

public static class Helpers {

	// calls the handlers, if there are any
	public static void Fire<T>(this Event<T> handlers, T arg) {
		if (handlers != null) handlers(arg);
	}
	public static void Fire<T1, T2>(this Event<T1, T2> handlers, T1 arg1, T2 arg2) {
		if (handlers != null) handlers(arg1, arg2);
	}

	// removes the item; the last element fills its place
	public static bool RemoveUnordered<T>(this List<T> list, T item, out int index) {
		index = list.IndexOf(item);
		if (index < 0) return false;
		list.RemoveAtUnordered(index);
		return true;
	}
	public static void RemoveAtUnordered<T>(this List<T> list, int index) {
		// Removing b from [a, b, c, d] gives [a, d, c] with index 1; removing the last element
		// first copies it onto itself.
		list[index] = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
	}
	public static void Swap<T>(this List<T> list, int i, int j) {
		T item = list[i];
		list[i] = list[j];
		list[j] = item;
	}

	public static T GetOrAddComponent<T>(this Component component) where T : Component {
		T found = component.GetComponent<T>();
		return found != null ? found : component.gameObject.AddComponent<T>();
	}
}
