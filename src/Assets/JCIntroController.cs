/*
 * Runs a one-time intro when the scene starts, timed by coroutine waits. Whatever clip the
 * AudioSource holds at start plays while its output level drives the first scene light. Then all
 * scene lights switch on, a slide sound plays alongside the equipment animation, and a slam sound
 * follows six seconds later. After that the rock spawner, jaw pieces and main UI are enabled, the
 * background detail objects are destroyed, and the controller destroys its own GameObject.
 */
using System.Collections;
using UnityEngine;

public class JCIntroController : MonoBehaviour {
    AudioSource source;
    public AudioClip LightsOnSFX;
    public GameObject RockSpawner;
    public GameObject JawPieceParent;
    public GameObject MainUI;
    public GameObject HeavyEquipment;
    public GameObject[] BGDetailObjects;
    public Light[] SceneLights;
    Light FizzingLight;
    public AudioClip HeavySlide;
    public AudioClip HeavySlam;

    IEnumerator introSequenceIE;
    IEnumerator pauseRoutineIE;
    Coroutine MainRoutine;
    Coroutine PauseRoutine;

    void Start() {
        source = GetComponent<AudioSource>();
        // SceneLights needs at least one element; this first light flickers with the audio and is
        // later set to full intensity with the others.
        FizzingLight = SceneLights[0];
        introSequenceIE = IntroSequence();
        MainRoutine = StartCoroutine(introSequenceIE);
    }

    IEnumerator IntroSequence() {
        yield return new WaitForSeconds(.5f);
        source.Play();
        // FlickerLight loops while the source is playing, so the sequence resumes only once the
        // starting clip has finished.
        yield return StartCoroutine(FlickerLight());
        ActivateLights();
        yield return new WaitForSeconds(.5f);
        source.clip = HeavySlide;
        Animation JCZoom = HeavyEquipment.GetComponent<Animation>();
        source.Play();
        JCZoom.Play();
        yield return new WaitForSeconds(6f);
        source.clip = HeavySlam;
        source.Play();
        yield return new WaitForSeconds(1);
        DisplayControls();
        RemoveDisposableObjects();
        yield return new WaitForSeconds(.5f);
        StopCoroutine(MainRoutine);
        Destroy(gameObject);
    }

    IEnumerator FlickerLight() {
        while (source.isPlaying) {
            GetVolumeSetLight();
            yield return null;
        }
    }

    /// <summary>
    /// Reads the latest 32 output samples from channel index 1 and takes their root mean square.
    /// For example, 32 samples of 0.2 give a sum of 1.28 and an RMS of 0.2, so the intensity
    /// becomes 1.0.
    /// </summary>
    void GetVolumeSetLight() {
        int meterSamples = 32;
        float RMS;

        float[] samples = new float[meterSamples];
        source.GetOutputData(samples, 1);
        int i;

        float sum = 0f;
        for (i = 0; i < meterSamples; i++) {
            sum += (samples[i]) * (samples[i]);
        }
        RMS = Mathf.Sqrt(sum / meterSamples);

        FizzingLight.intensity = RMS * 5;
    }

    void ActivateLights() {
        PlayLightsOnSound();
        for (int i = 0, len = SceneLights.Length; i < len; i++) {
            SceneLights[i].intensity = 1f;
        }
    }

    void PlayLightsOnSound() {
        source.clip = LightsOnSFX;
        source.Play();
    }

    void RemoveDisposableObjects() {
        for (int i = 0, len = BGDetailObjects.Length; i < len; i++) {
            Destroy(BGDetailObjects[i]);
        }
    }

    void DisplayControls() {
        PlayLightsOnSound();
        // Instantiates a boulder and sizes it from the slider before the spawner object is shown.
        RockSpawner.GetComponent<RockSpawnController>().CreateFreshRock();
        RockSpawner.SetActive(true);
        JawPieceParent.SetActive(true);
        MainUI.SetActive(true);
    }
}
