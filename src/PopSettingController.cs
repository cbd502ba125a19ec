/*
 * Volume settings popup: the sliders copy the current volumes on open, push each change to
 * SoundManage at once, and the volumes are written to PlayerPrefs only on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopSettingController : MonoBehaviour
{
    public Slider SliderEffict;
    public Slider SliderMusic;

    public void OnMusicValueChange()
    {
        GameManager.Instance.SoundManage.SetMusicValue(SliderMusic.value);
    }

    public void OnEffictValueChange()
    {
        GameManager.Instance.SoundManage.SetEffectValue(SliderEffict.value);
    }

    public void OpenView()
    {
        SliderMusic.value = GameManager.Instance.SoundManage.BackMusicSource.volume;
        SliderEffict.value = GameManager.Instance.SoundManage.SoundSource.volume;
        this.gameObject.SetActive(true);
    }

    public void CloseView()
    {
        // Saved from the audio sources, not the sliders; quitting through OnBtnExitGameClick
        // doesn't save them.
        PlayerPrefs.SetFloat("SoundMusic", GameManager.Instance.SoundManage.BackMusicSource.volume);
        PlayerPrefs.SetFloat("SoundEffict", GameManager.Instance.SoundManage.SoundSource.volume);
        this.gameObject.SetActive(false);
    }

    public void OnBtnExitGameClick()
    {
        Application.Quit();
    }
}
