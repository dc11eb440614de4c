/*
 * Each active block subscribes to the shared "destroyBlocks" event on its first frame, and on that
 * event unsubscribes and destroys its own object.
 */
using UnityEngine;

using RUI.DirectorFramework;
using System;

public class Block : MonoBehaviour, IEventListener {

	void Start ()
	{
		AddEventHandlers();
	}

	public void AddEventHandlers()
	{
		EventDispatcher.Instance.AddEventHandler("destroyBlocks", OnDestroyBlocks);
	}

	public void RemoveEventHandlers()
	{
		EventDispatcher.Instance.RemoveEventHandler("destroyBlocks", OnDestroyBlocks);
	}

	void OnDestroyBlocks(EventArgs args)
	{
		RemoveEventHandlers();
		Destroy(gameObject);
	}
}
