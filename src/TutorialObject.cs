/*
 * Tutorial definition asset holding a name and its screens; its done state lives in the current
 * profile's shownTutorials dictionary, keyed by tutorialName. Reading isDone gives false for a
 * name not yet stored, and setting it adds or overwrites the entry, so assets sharing a name share
 * the flag.
 */
using System;
using UnityEngine;

public class TutorialObject : ScriptableObject
{
    public string tutorialName = string.Empty;
    public TutorialScreen[] screens;
    /// <summary>
    /// Only caches the last value read; the profile entry is what persists.
    /// </summary>
    private bool _isDone;
    public bool isDone {
        get
        {
            if(GameController.getInstance().currentProfile.profileData.shownTutorials.ContainsKey(tutorialName))
            {
                _isDone = GameController.getInstance().currentProfile.profileData.shownTutorials[tutorialName];
            }
            else
            {
                _isDone = false;
            }

            return _isDone;
        }
        set
        {
            if (!GameController.getInstance().currentProfile.profileData.shownTutorials.ContainsKey(tutorialName))
            {
                GameController.getInstance().currentProfile.profileData.shownTutorials.Add(tutorialName, value);
            }
            else
            {
                GameController.getInstance().currentProfile.profileData.shownTutorials[tutorialName] = value;
            }
        }
    }

    [Serializable]
    public class TutorialScreen
    {
        public int num;
        public string headerText = string.Empty;
        [Multiline]
        public string descriptionText = string.Empty;
        public string image = string.Empty;
        public string page = string.Empty;
    }

}
