/*
 * Passes each input message this GameObject receives on to a list of delegates, one list per kind
 * of event. Each handler walks its list in order, calls every non-null entry with the event's
 * argument, and removes null entries as it meets them, so the list shrinks in place during that
 * same pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIButtonCallbacks : MonoBehaviour
{
	/// <summary>
	/// The lists are public so callers can add or remove delegates directly, and list order is call
	/// order.
	/// </summary>
	public List<OnHoverFoo>		OnHoverCallbacks		= new List<OnHoverFoo>();
	public List<OnPressFoo>		OnPressCallbacks		= new List<OnPressFoo>();
	public List<OnClickFoo>		OnClickCallbacks		= new List<OnClickFoo>();
	public List<OnDoubleClickFoo>		OnDoubleClickCallbacks		= new List<OnDoubleClickFoo>();
	public List<OnSelectFoo>	OnSelectCallbacks		= new List<OnSelectFoo>();
	public List<OnDragFoo>		OnDragCallbacks			= new List<OnDragFoo>();
	public List<OnDropFoo>		OnDropCallbacks			= new List<OnDropFoo>();
	public List<OnInputFoo>		OnInputCallbacks		= new List<OnInputFoo>();
	public List<OnSubmitFoo>	OnSubmitCallbacks		= new List<OnSubmitFoo>();
	public List<OnScrollFoo>	OnScrollCallbacks		= new List<OnScrollFoo>();

	/// <summary>
	/// Each delegate gets the event's argument unchanged: for example, OnDragFoo gets the drag
	/// delta and OnDropFoo gets the dropped GameObject.
	/// </summary>
	public delegate		void OnClickFoo();
	public delegate		void OnDoubleClickFoo();
	public delegate		void OnDragFoo(Vector2 delta);
	public delegate		void OnDropFoo(GameObject go);
	public delegate		void OnHoverFoo(bool isOver);
	public delegate		void OnInputFoo(string text);
	public delegate		void OnPressFoo(bool pressed);
	public delegate		void OnScrollFoo(float delta);
	public delegate		void OnSelectFoo(bool selected);
	public delegate		void OnSubmitFoo();



	void OnHover(bool isOver)		
	{ 
		// Count is read again on each pass, so a callback that adds to this list during the loop
		// is also called in the same pass.
		for (int i = 0; i < OnHoverCallbacks.Count; ++i)
		{
			var foo = OnHoverCallbacks[i];
			if (foo != null)
				foo(isOver);
			else
			{
				// Removing an entry shifts the later ones down by one, and decrementing i makes
				// the next pass revisit this index. Example: for [a, null, b], a is called, the
				// null at index 1 is removed, then b is called from index 1.
				OnHoverCallbacks.RemoveAt(i);
				--i;
			}
		}
	}
	
	void OnPress(bool pressed)		
	{ 
		for (int i = 0; i < OnPressCallbacks.Count; ++i)
		{
			var foo = OnPressCallbacks[i];
			if (foo != null)
				foo(pressed);
			else
			{
				OnPressCallbacks.RemoveAt(i);
				--i;
			}
		}
		
	}
	
	void OnClick()					
	{ 
		for (int i= 0; i < OnClickCallbacks.Count; ++i)
		{
			var foo = OnClickCallbacks[i];
			if (foo != null)
				foo();
			else
			{
				OnClickCallbacks.RemoveAt(i);
				--i;
			}
		}
	}

	void OnDoubleClick()					
	{ 
		for (int i= 0; i < OnDoubleClickCallbacks.Count; ++i)
		{
			var foo = OnDoubleClickCallbacks[i];
			if (foo != null)
				foo();
			else
			{
				OnDoubleClickCallbacks.RemoveAt(i);
				--i;
			}
		}
	}
	
	void OnSelect(bool selected)	
	{ 
		for (int i= 0; i < OnSelectCallbacks.Count; ++i)
		{
			var foo = OnSelectCallbacks[i];
			if (foo != null)
				foo(selected);
			else
			{
				OnSelectCallbacks.RemoveAt(i);
				--i;
			}
		}
	}
	void OnDrag(Vector2 delta)		
	{ 
		for (int i = 0; i < OnDragCallbacks.Count; ++i)
		{
			var foo = OnDragCallbacks[i];
			if (foo != null)
				foo(delta);
			else
			{
				OnDragCallbacks.RemoveAt(i);
				--i;
			}
		}
	}
	
	void OnDrop(GameObject go)		
	{ 
		for (int i = 0; i < OnDropCallbacks.Count; ++i)
		{
			var foo = OnDropCallbacks[i];
			if (foo != null)
				foo(go);
			else
			{
				OnDropCallbacks.RemoveAt(i);
				--i;
			}
		}
	}
	
	void OnInput(string text)		
	{ 
		for (int i = 0; i < OnInputCallbacks.Count; ++i)
		{
			var foo = OnInputCallbacks[i];
			if (foo != null)
				foo(text);
			else
			{
				OnInputCallbacks.RemoveAt(i);
				--i;
			}
		}
	}
	
	void OnSubmit()					
	{ 
		for (int i = 0; i < OnSubmitCallbacks.Count; ++i)
		{
			var foo = OnSubmitCallbacks[i];
			if (foo != null)
				foo();
			else
			{
				OnSubmitCallbacks.RemoveAt(i);
				--i;
			}
		}
	}
	void OnScroll(float delta)		
	{ 
		for (int i = 0; i < OnScrollCallbacks.Count; ++i)
		{
			var foo = OnScrollCallbacks[i];
			if (foo != null)
				foo(delta);
			else
			{
				OnScrollCallbacks.RemoveAt(i);
				--i;
			}
		}
	}
	
}
