/*
 * Singleton that indexes the named events in a list by name and hands them out converted to a
 * requested type. The instance property finds the scene object lazily and builds the dictionary on
 * first access. Awake keeps the first object across scene loads and destroys later copies.
 */
using System.Collections.Generic;
using UnityEngine;

public class MgEventSystem : MonoBehaviour
{
    public MgEventsList eventsList;
    static MgEventSystem objectInstance;
    static MgEventSystem _instance;
    Dictionary <string, MgEvent> eventsDict;

    public delegate void NotificationCountChange ();

    public static event NotificationCountChange OnNotificationCountChange;

    public static MgEventSystem instance {
        get {
            // Unity's null check treats a destroyed object as null, so a destroyed instance is
            // looked up and indexed again.
            if (_instance == null) {
                _instance = FindObjectOfType<MgEventSystem> ();
                if (_instance != null) {
                    _instance.eventsDict = new Dictionary <string, MgEvent> ();
                    for (int i = 0; i < _instance.eventsList.events.Length; i++) {
                        if (_instance.eventsList.events [i] != null) {
                            // When two entries share a name, the first one wins and later ones are
                            // skipped.
                            if (_instance.eventsDict.ContainsKey (_instance.eventsList.events [i].name)) {
                                continue;
                            } else {
                                _instance.eventsDict.Add (_instance.eventsList.events [i].name, _instance.eventsList.events [i]);
                            }
                        }
                    }
                }
            }
            return _instance;
        }
    }

    void Awake ()
    {
        if (objectInstance != null && objectInstance != this) {
            DestroyImmediate (gameObject);
        } else {
            DontDestroyOnLoad (gameObject);
            objectInstance = this;
        }
    }

    public static T GetEvent<T> (string name)
    {
        // Returns default(T) when no system exists, the name is unknown, or the event cannot be
        // converted to T.
        if (instance != null && instance.eventsDict.ContainsKey (name)) {
            MgEvent foundEvent = instance.eventsDict [name];
            try {
                return (T)System.Convert.ChangeType (foundEvent, typeof(T));
            } catch (System.InvalidCastException) {
            }
        }
        return default(T);
    }
}
