/*
 * Settings panel bound to the GameSettings singleton. OnEnable copies the stored values into the
 * sliders and toggles, and each UI callback writes one control's value back. The steering mode is
 * stored as an index into steeringName, which SteeringChanged steps through with wraparound.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UISettings : UIPanel
{
    public Slider soundSlider;
    public Slider musicSlider;
    public Slider sensitivitySlider;
    public Text steering;
    public Toggle vibration;
    
    public List<string> steeringName;
    
    //Other
    public GameObject autosave;
    
    public Toggle excavatorISO;
    public Toggle excavatorSAE;

    public override void Build()
    {

    }

    #region UIFunction

    public void SoundChanged()
    {
        GameSettings.GetInstance().SetSoundValue(soundSlider.value);
    }

    public void MusicChanged()
    {
        GameSettings.GetInstance().SetMusicValue(musicSlider.value);
    }
    
    public void SensitivityChanged()
    {
        GameSettings.GetInstance().SetSensitvityValue(sensitivitySlider.value);
    }
    
    public void VibrationChanged()
    {
        GameSettings.GetInstance().SetVibrationValue(vibration.isOn);
    }
    
    public void ExcavatorSteeringChanged(bool newStatus)
    {
        // Stores the ISO toggle's current state rather than the newStatus argument.
        GameSettings.GetInstance().SetExcavatorSteeringISO(excavatorISO.isOn);
    }
    
    
    /// <summary>
    /// Steps the index by value and wraps at both ends. With 3 names, 2 + 1 gives 3, which wraps to
    /// 0. 0 − 1 gives −1, which wraps to 2.
    /// </summary>
    public void SteeringChanged(int value)
    {
        int val = GameSettings.GetInstance().GetSteeringValue();
        
        val+=value;
        if(val<0)
            val = steeringName.Count-1;
        
        if(steeringName.Count==val)
            val = 0;
        
        if(steering)
            steering.text = steeringName[val].ToUpper();
            
        GameSettings.GetInstance().SetSteeringValue(val);
    }
    
    #endregion

    public void OnEnable()
    {
        soundSlider.value = GameSettings.GetInstance().GetSoundValue();
        musicSlider.value = GameSettings.GetInstance().GetMusicValue();
        sensitivitySlider.value = GameSettings.GetInstance().GetSensitvityValue();
        vibration.isOn = GameSettings.GetInstance().GetVibrationValue();
        // The SAE toggle is always set to the opposite of ISO, so the two show one choice.
        bool newStatus = GameSettings.GetInstance().IsExcavatorSteeringISO();
        
        if(excavatorISO!=null)
            excavatorISO.isOn = newStatus;
            
        if(excavatorSAE!=null)
            excavatorSAE.isOn = !newStatus;
            
        if(steering)
        {
            // A stored index past the end of steeringName is reset to 0 before indexing. For
            // example, a saved 4 with 3 names becomes 0.
            if(GameSettings.GetInstance().GetSteeringValue()>=steeringName.Count)
               GameSettings.GetInstance().SetSteeringValue(0);

            steering.text = steeringName[GameSettings.GetInstance().GetSteeringValue()].ToUpper();
        }
    }
}
