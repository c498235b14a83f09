// The Unity player's part: builds the scene, runs frames, and turns typed commands into the UI's clicks and sliders.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Game {
    public GameObject Intro, HeavyEquipment, MovingJaw, MainUI, JawPieces, Spawner, ResetButton;
    public GameObject[] Details, Panels, Sliders;
    public Light[] Lights;
    public JCSliderControl Control;
    public RockSpawnController Rocks;
    public QuitOnClick QuitButton;

    /// <summary>
    /// With a parent, the object is attached with worldPositionStays false, so it sits at local
    /// zero under that parent.
    /// </summary>
    static GameObject Make(GameObject parent = null, bool active = true) {
        GameObject made = new GameObject();
        if (parent != null)
            made.transform.SetParent(parent.transform, false);
        made.SetActive(active);
        return made;
    }

    static GameObject[] Make(int count, GameObject parent = null, bool active = true) =>
        Enumerable.Range(0, count).Select(i => Make(parent, active)).ToArray();

    /// <summary>
    /// A silent mono clip at 1000 samples per second: Blank("HeavySlide", 6) has 6000 samples,
    /// which the stub AudioSource reports as playing for 6 seconds after Play.
    /// </summary>
    static AudioClip Blank(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    public Game() {
        // Drops the roots left by any earlier Game, such as a previous test's, so Engine.Run no
        // longer visits them.
        Engine.Clear();
        JCIntroController intro = (Intro = Make()).AddComponent<JCIntroController>();
        Intro.AddComponent<AudioSource>().clip = Blank("Fizz", 2);
        intro.LightsOnSFX = Blank("LightsOn", 1);
        intro.HeavySlide = Blank("HeavySlide", 6);
        intro.HeavySlam = Blank("HeavySlam", 1);
        intro.SceneLights = Lights = Make(3).Select(light => light.AddComponent<Light>()).ToArray();
        intro.BGDetailObjects = Details = Make(2);
        intro.HeavyEquipment = HeavyEquipment = Make();
        HeavyEquipment.AddComponent<Animation>();
        // MainUI, JawPieces, the spawner and the reset button start inactive, so Engine.Run skips
        // their behaviours until something activates them.
        intro.MainUI = MainUI = Make(null, false);
        intro.JawPieceParent = JawPieces = Make(null, false);
        intro.RockSpawner = Spawner = Make(null, false);
        Spawner.transform.position = new Vector3(0, -1, 0);
        Spawner.AddComponent<AudioSource>().clip = Blank("RockSplit", 1);

        Rocks = Spawner.AddComponent<RockSpawnController>();
        Rocks.firstBoulderPrefab = Make();
        Rocks.SplitRockPrefab = Make();
        // Two pieces half a unit either side of centre; the stub's Instantiate copies these
        // children, so each split yields two shards.
        Make(Rocks.SplitRockPrefab).transform.localPosition = new Vector3(-0.5f, 0, 0);
        Make(Rocks.SplitRockPrefab).transform.localPosition = new Vector3(0.5f, 0, 0);
        Rocks.ResetButton = ResetButton = Make(null, false);
        Rocks.MovingJaw = MovingJaw = Make();
        MovingJaw.AddComponent<Animation>();
        MovingJaw.AddComponent<AudioSource>().clip = Blank("JawGrind", 10);

        Rocks.JControllerScript = Control = Make().AddComponent<JCSliderControl>();
        Control.GapAnchor = Make(JawPieces).transform;
        Control.RockSpawner = Spawner.transform;
        Control.panelInputs = Panels = Make(3, MainUI);
        Control.SlidersGO = Sliders = Make(3, MainUI, false);
        // Only the first slider carries a Slider component; it sets the boulder size and starts at
        // 0.5.
        Control.BoulderSizeSlider = Sliders[0].AddComponent<Slider>();
        Control.BoulderSizeSlider.value = 0.5f;
        QuitButton = Make().AddComponent<QuitOnClick>();
    }

    // A typed command as the player's input; false when the player can't do it.
    public bool Do(string line) {
        // Two words with a number second become "<word> V" with value set, else the trimmed line
        // is the command: "size 0.2" gives "size V" and 0.2, while "crush now" matches no case and
        // returns false.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float value = 0;
        string command = words.Length == 2 && float.TryParse(words[1], out value) ? words[0] + " V" : line.Trim();
        // Until MainUI is shown, only wait and quit are accepted.
        if (!MainUI.activeSelf && command is not ("wait V" or "quit"))
            return false;
        switch (command) {
            case "wait V": Engine.Run(value); break;
            case "size V": Control.UpdateBoulderSize(Control.BoulderSizeSlider.value = value); break;
            case "gap V": Control.UpdateGapSize(value); break;
            case "hardness V": Rocks.UpdateRockHardness(value); break;
            // The raw word is checked, so "hover 1.0" parses but is refused.
            case "hover V" when words[1] is "0" or "1" or "2": Control.SetActiveInput((int)value); break;
            case "leave": Control.ClearActiveInput(); break;
            case "crush": Rocks.ActivateFirstRock(); break;
            // With the reset button hidden this falls to default and returns false.
            case "reset" when ResetButton.activeSelf: Rocks.ResetScene(); break;
            case "quit": QuitButton.Quit(); break;
            default: return false;
        }
        // Run(0) runs no frames but still removes objects a command passed to Destroy, so a
        // destroyed rock is no longer a spawner child.
        Engine.Run(0);
        return true;
    }

    /// <summary>
    /// slider is the first shown slider's index or -1, and boulder is the first spawner child's x
    /// scale, or 0 with no rocks.
    /// </summary>
    public string State() {
        Transform rocks = Spawner.transform;
        AudioSource introSound = Intro.GetComponent<AudioSource>(), splitSound = Spawner.GetComponent<AudioSource>();
        return $"t={Time.time:0.00} lights={string.Join(",", Lights.Select(light => light.intensity.ToString("0.##")))}"
            + $" sound={(Intro && introSound.isPlaying ? introSound.clip.name : "-")} equipment={HeavyEquipment.GetComponent<Animation>().isPlaying}"
            + $" jaw={MovingJaw.GetComponent<Animation>().isPlaying} intro={(bool)Intro} details={Details.Count(detail => detail)}"
            + $" ui={MainUI.activeSelf} jawPieces={JawPieces.activeSelf} spawner={Spawner.activeSelf} reset={ResetButton.activeSelf}"
            + $" slider={Array.FindIndex(Sliders, slider => slider.activeSelf)} boulder={(rocks.childCount > 0 ? rocks.GetChild(0).localScale.x : 0):0.###}"
            + $" gapX={Control.GapAnchor.localPosition.x:0.##} h={JCSliderControl.h:0.###} hardness={RockSpawnController.rockHardness}"
            + $" shards={RockSpawnController.physicalShards} rocks={rocks.childCount} volume={splitSound.volume:0.###} pitch={splitSound.pitch:0.###}";
    }

    public static void Main() {
        // Typed numbers parse, and the state prints, with a dot decimal on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Game game = new Game();
        bool quit = false;
        Application.quitting += () => quit = true;
        Console.WriteLine(game.State());
        // State prints after every line, accepted or not; the loop ends at end of input or after a
        // quit, once the final state line is out.
        for (string line; !quit && (line = Console.ReadLine()) != null; Console.WriteLine(game.State()))
            if (!game.Do(line))
                Console.WriteLine("commands: wait S, size V, gap V, hardness V, hover 0-2, leave, crush, reset, quit");
    }
}
