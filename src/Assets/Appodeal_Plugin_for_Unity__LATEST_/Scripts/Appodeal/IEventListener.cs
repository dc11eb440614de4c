/*
 * Contract for objects that attach and later detach their event handlers.
 */
using UnityEngine;
using AppodealAds.Unity.Common;

public interface IEventListener
{
   void AddEventHandlers();
   void RemoveEventHandlers();
}
