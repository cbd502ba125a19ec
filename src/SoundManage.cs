/*
 * Plays sound effects and background music on two AudioSources, loading clips by name from the
 * Resources folders sound/effict and sound/music. Saved volumes from PlayerPrefs are applied in
 * Awake, and the Set methods change the source volumes without saving them.
 */
using UnityEngine;
using System.Collections;

public class SoundManage : MonoBehaviour
{
    //音效组件
    public AudioSource SoundSource;
    public AudioSource BackMusicSource;
    // Use this for initialization

    private void Awake()
    {//初始化值
        // Only the music key is checked. If "SoundEffict" is absent, GetFloat returns 0 and the
        // effect volume becomes 0.
        if (PlayerPrefs.HasKey("SoundMusic"))
        {
            BackMusicSource.volume = PlayerPrefs.GetFloat("SoundMusic");
            SoundSource.volume = PlayerPrefs.GetFloat("SoundEffict");
        }
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="name"></param>
    public void playEffect(string name)
    {
        AudioClip clip = Resources.Load("sound/effict/" + name) as AudioClip;
        // Stopping first also cuts off earlier one-shots still playing on this source.
        SoundSource.Stop();//停掉之前的音效
        SoundSource.PlayOneShot(clip);
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="name"></param>
    public void playMusic(string name,bool loop=true)
    {
        BackMusicSource.Stop();
        BackMusicSource.loop = loop;
        StartCoroutine(loadMusic(name));
    }

    IEnumerator loadMusic(string name)
    {
        // The clip loads 0.1 seconds after the stop. If playMusic is called again within that
        // time, both coroutines run and the later call's clip is the one left playing.
        yield return new WaitForSeconds(0.1f);
        AudioClip clip = Resources.Load("sound/music/" + name) as AudioClip;
        BackMusicSource.clip = clip;
        BackMusicSource.Play();
    }

    /// <summary>
    /// 停止播放音乐
    /// </summary>
    public void stopEffect()
    {
        SoundSource.Stop();
    }

    /// <summary>
    /// 停止播放背景音乐
    /// </summary>
    public void stopMusic()
    {
        BackMusicSource.Stop();
    }

    /// <summary>
    /// 选项控制背景音乐数值
    /// </summary>
    /// <param name="value"></param>
    public void SetMusicValue(float value)
    {
        BackMusicSource.volume = value;
    }

    /// <summary>
    /// 选项控制音效数值
    /// </summary>
    /// <param name="value"></param>
    public void SetEffectValue(float value)
    {
        SoundSource.volume = value;
    }
}
