/*
 * Manages the rock spawner. It resets the shared static values that LiveRock reads, instantiates
 * boulders as its own children, and passes each boulder to the slider controller for sizing.
 * Activating the first rock adds its physics, starts the moving jaw, and shows the reset button
 * four seconds later. Reset stops the jaw, destroys all spawned rocks and spawns a fresh boulder.
 */
using System.Collections;
using UnityEngine;

public class RockSpawnController: MonoBehaviour {
	/// <summary>
	/// LiveRock reads this cap before any split.
	/// </summary>
	public static int maxShards = 32;
	public static int physicalShards;
	public static float rockHardness;
	public static float timeRate;
	public GameObject firstBoulderPrefab;
	GameObject spawnedBoulder;
	public JCSliderControl JControllerScript;
	public GameObject SplitRockPrefab;
	public GameObject ResetButton;
	IEnumerator ResetWaitIE;
	Coroutine ResetWaitRoutine;
	public GameObject MovingJaw;
	AudioSource MovingJawAudio;
	Animation MovingJawAnim;
	AudioSource source;

    void Start() {
        timeRate = 1;
        physicalShards = 0;
        rockHardness = 2;
        source = GetComponent<AudioSource>();
        MovingJawAudio = MovingJaw.GetComponent<AudioSource>();
        MovingJawAnim = MovingJaw.GetComponent<Animation>();
    }

    public void CreateFreshRock() {
        spawnedBoulder = Instantiate(firstBoulderPrefab, transform.position, transform.rotation, transform);
        JControllerScript.SyncToNewRock(spawnedBoulder);
    }

    public void ActivateFirstRock() {
        // The boulder gets its collider and rigidbody only once LiveRock starts.
        spawnedBoulder.AddComponent<LiveRock>();
        MovingJawAudio.Play();
        MovingJawAnim.Play("MovingJawAnimation");
        ResetWaitIE = ReadyResetButton();
        ResetWaitRoutine = StartCoroutine (ResetWaitIE);
    }

    IEnumerator ReadyResetButton() {
        yield return new WaitForSeconds(4);
        ResetButton.SetActive(true);
        StopCoroutine(ResetWaitRoutine);
    }

    public void PlayRockSplitSound(float intensity) {
        // Intensity 1 gives volume 0.287 and pitch 1.5, intensity 0.5 gives 0.1435 and 2, and
        // intensity 2 gives 0.574 and 0.426.
        source.volume = 0.287f * intensity;
        if (intensity <= 1)
            source.pitch = 1 + 0.5f / intensity;
        else
            source.pitch = 1 - source.volume;
        source.Play();
    }

    public void UpdateRockHardness(float newHardness) {
        rockHardness = newHardness;
    }

    public void ResetScene() {
        Time.timeScale = 0;
        // The rocks destroyed below never run KillPhysics, so the count is cleared here.
        physicalShards = 0;
        MovingJawAudio.Stop();
        MovingJawAnim.Stop("MovingJawAnimation");
        KillAllChildren();
        CreateFreshRock();
        Time.timeScale = 1;
    }

    void KillAllChildren() {
        // Destroy takes effect later in the frame, and the fresh boulder is created after this
        // loop, so it is not removed.
        foreach(Transform child in transform) {
            Destroy(child.gameObject);
        }
    }
}
