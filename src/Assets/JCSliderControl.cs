/*
 * Turns slider values into the boulder's scale and the jaw gap, and derives a height at which
 * rocks count as caught between the jaws: (y / w) * (size - gap) + base, capped at maxYCoord. The
 * height and its inputs are static, so LiveRock shards can call ReturnObjectHitPoint for their own
 * sizes, and every size or gap change pushes the new height to the live shards. It also swaps a
 * panel button with its slider while that input is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class JCSliderControl: MonoBehaviour {
    public Transform GapAnchor;
    public Transform RockSpawner;
    GameObject firstBoulder;
    Vector3 crushingJawStartPos;
    Vector3 crushingJawNewPos;
    public static float h;
    public static float yCoordOfBase;
    public static float YoverW;
    /// <summary>
    /// The y/w ratio sets the slope of the hit height, and y plus the base sets its cap.
    /// </summary>
    float y = 6.17f;
    float w = 1.8f;
    float B;
    public static float G;
    public static float maxYCoord;
    GameObject SliderButton;
    GameObject ActiveSliderGO;
    public GameObject[] panelInputs;
    public GameObject[] SlidersGO;
    public Slider BoulderSizeSlider;
    bool inputActive;
    static float rockHardness;

    void Start() {
        yCoordOfBase = -3.41f;
        // Gives a cap of 6.17 - 3.41 = 2.76.
        maxYCoord = y + yCoordOfBase;
        G = 0f;
        YoverW = y / w;
        crushingJawStartPos = GapAnchor.localPosition;
        crushingJawNewPos = crushingJawStartPos;
    }

    public void SyncToNewRock(GameObject rock) {
        firstBoulder = rock;
        // call our first size change, which defaults to the default position, and sets default shard heights
        UpdateBoulderSize(BoulderSizeSlider.value);
    }

    public void UpdateBoulderSize(float newSize) {
        // A slider value of 0 gives scale 0.27, and a value of 1 gives 3.9.
        B = 0.27f + (newSize * 3.63f);
        firstBoulder.transform.localScale = new Vector3(B, B, B);
        UpdateHitPoint();
    }

    public void UpdateGapSize(float newGap) {
        // The gap used in the height is 1.47 times the slider value, while the jaw moves by the
        // raw value. For example, a value of 1 gives G = 1.47 and puts the jaw at x = -1.
        G = newGap * 1.47f;
        crushingJawNewPos.x = -newGap;
        GapAnchor.localPosition = crushingJawNewPos;
        UpdateHitPoint();
    }

    void UpdateHitPoint() {
        // With B = 1 and G = 0, h is about 3.428 - 3.41 = 0.018. With B = 3.9, h would be about
        // 9.96, so it is clamped to 2.76.
        h = (YoverW * (B - G)) + yCoordOfBase;
        if (h > maxYCoord)
            h = maxYCoord;
        UpdateShards();
    }

    void UpdateShards() {
        // Assumes the first physicalShards children of the spawner each carry a LiveRock.
        int i, len = RockSpawnController.physicalShards;
        for (i = 0; i < len; i++) {
            RockSpawner.GetChild(i).gameObject.GetComponent<LiveRock>().UpdateHitPointOnChange(h);
        }
    }

    public static float ReturnObjectHitPoint(float size) {
        float hitPoint = (YoverW * (size - G)) + yCoordOfBase;
        if (hitPoint > maxYCoord)
            hitPoint = maxYCoord;
        return hitPoint;
    }

    /// <summary>
    /// The index selects matching entries in panelInputs and SlidersGO, so both arrays must line
    /// up.
    /// </summary>
    public void SetActiveInput(int mousedOverIndex) {
        SliderButton = panelInputs[mousedOverIndex];
        ActiveSliderGO = SlidersGO[mousedOverIndex];
        toggleInputButtons(true);
    }

    public void ClearActiveInput() {
        // The guard keeps toggleInputButtons from running before SetActiveInput has assigned the
        // objects.
        if (inputActive)
            toggleInputButtons(false);
    }

    void toggleInputButtons(bool on) {
        inputActive = on;
        SliderButton.SetActive(!on);
        ActiveSliderGO.SetActive(on);
    }
}
