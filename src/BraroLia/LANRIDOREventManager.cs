/*
 * A lazily created singleton maps event-name strings to UnityEvents, so objects can subscribe to
 * and fire named events without holding references to each other. AddEventListener creates the
 * UnityEvent the first time a name is subscribed. TriggerEvent and RemoveEventListener do nothing
 * for a name that has never been subscribed. All three static methods go through Instance, so
 * every caller shares one dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace BraroLia
{
    public class LANRIDOREventManager
    {
        /// <summary>
        /// One UnityEvent per event name, holding every listener added under that name.
        /// </summary>
        private readonly Dictionary<string, UnityEvent> eventDictionary;
        public static LANRIDOREventManager instance;

        LANRIDOREventManager()
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }

        public static LANRIDOREventManager Instance
        {
            get
            {
                // Created on first access, so the static methods work without any setup call.
                return instance ?? (instance = new LANRIDOREventManager());
            }
        }

        public static void AddEventListener(string eventName, UnityAction listener)
        {
            UnityEvent thisEvent = null;
            if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
            {
                thisEvent.AddListener(listener);
            }
            else
            {
                thisEvent = new UnityEvent();
                thisEvent.AddListener(listener);
                Instance.eventDictionary.Add(eventName, thisEvent);
            }
        }

        public static void RemoveEventListener(string eventName, UnityAction listener)
        {
            UnityEvent thisEvent = null;
            if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
            {
                thisEvent.RemoveListener(listener);
            }
        }

        public static void TriggerEvent(string eventName)
        {
            UnityEvent thisEvent = null;
            // If a name was subscribed and later emptied by RemoveEventListener, its entry stays
            // in the dictionary and Invoke simply calls no one.
            if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
            {
                thisEvent.Invoke();
            }
        }
    }
}
