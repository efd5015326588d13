/*
 * Moves round the hub: tapping inspectable objects, swipes and drags, the map, locked objects,
 * world collectables, pet stops, camera transitions, shake, sway and Bezier paths. Most tests play
 * kRoaming through Run and then either read the returned log lines or act on the live scene
 * through EngineHost steps, reflection and SendMessage. Saved progress is set up by writing
 * playerprefs.json into m_Folder before a run, and is deleted again where a later run must start
 * without it. A few tests build their own objects and need no scripted run.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Moving round the hub: inspecting objects, swipes and drags, the map, locks and world collectables.</summary>
public class NavigationTests : TestGame
{
    /// <summary>To the hub with a child chosen, after the welcome tutorial.</summary>
    const string kRoaming = "wait 9\ntap MaxChooser(Clone)\nwait 8\n";

    /// <summary>
    /// Frame counts passed here are what later assertions rely on, since no test waits on
    /// wall-clock time.
    /// </summary>
    static void Step(int frames) { for (int i = 0; i < frames; ++i) EngineHost.Step(); }

    /// <summary>
    /// Read from the main camera on each access, so it always belongs to the current run's scene.
    /// </summary>
    static CameraTargetController Controller { get { return Camera.main.GetComponent<CameraTargetController>(); } }

    [Fact]
    public void TappingAnObjectTakesTheCameraAndBearThereAndOpensItsPanelUntilBack()
    {
        // Counts every change of the active info during the run; the handler is removed right
        // after Run so it cannot count changes in other tests.
        int changes = 0;
        System.Action counted = () => changes++;
        InspectableObjectManager.OnActiveInfoChanged += counted;
        // Saved progress with TreehouseLevel 1, which the level label must show as Level 2 and
        // which selects the big treehouse model.
        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), "{\"int\": {\"TreehouseLevel\": 1}, \"float\": {}, \"string\": {}}");
        // Footstep lines are dropped so the fixed offsets after the back click below count only
        // the lines that matter.
        string[] lines = System.Array.FindAll(Run(kRoaming + "tap Treehouse\nwait 3\nshow TreehouseTitleLabel\nshow TreehouseLevelLabel\nclick BackButton\nwait 3\nquit\n"), l => !l.Contains(" footstep on "));
        InspectableObjectManager.OnActiveInfoChanged -= counted;

        int group = Line(lines, "SwitchToGroup : 'InspectTreehouse'");
        // The inspect group switch comes first, then the camera reaches the treehouse target, and
        // both happen before the first show command.
        Assert.True(group < Line(lines, "Camera at TreehouseTarget") && Line(lines, "Camera at TreehouseTarget") < Line(lines, "> show"));
        Line(lines, "TreehouseTitleLabel: active \"The Treehouse\"");
        Line(lines, "TreehouseLevelLabel: active \"Level 2\"");
        Assert.True(GameObject.Find("Treehouse_Big") != null && GameObject.Find("Treehouse_Small") == null);
        int back = Line(lines, "> click BackButton");
        // The line right after the back click returns to Roaming, and the camera reaches the hub
        // two lines further on.
        Assert.Contains("SwitchToGroup : 'Roaming'", lines[back + 1]);
        Assert.Contains("Camera at HubTarget", lines[back + 3]);
        // Exactly one change in the whole run: going back leaves the treehouse as the active info
        // instead of clearing it.
        Assert.Equal(1, changes);
        Assert.Equal("Treehouse", InspectableObjectManager.ActiveInfo.name);
        Assert.True(Vector3.Distance(new Vector3(-3f, 0f, 2f), GameObject.FindWithTag("Bear").transform.position) < 0.5f);
        Assert.True(GameObject.Find("ButterfliesFlying").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void SwipesMoveToTheNeighboursAndADragTiltsTheCameraThatSpringsBack()
    {
        string[] lines = Run(kRoaming + "swipe left\nwait 2\nswipe right\nwait 2\ndrag 640,360 900,360 0.5\nquit\n");

        // Two lines after each swipe command the camera has reached the neighbouring target, the
        // pond going left and the hub again going right.
        Assert.Contains("Camera at PondTarget", lines[Line(lines, "> swipe left") + 2]);
        Assert.Contains("Camera at HubTarget", lines[Line(lines, "> swipe right") + 2]);
        Quaternion rest = GameObject.Find("HubTarget").transform.rotation;
        // The drag leaves the camera more than 5 degrees off the hub target's rotation; after 90
        // frames it must be back within half a degree.
        Assert.True(Quaternion.Angle(rest, Camera.main.transform.rotation) > 5f);
        Step(90);
        Assert.True(Quaternion.Angle(rest, Camera.main.transform.rotation) < 0.5f);
    }

    [Fact]
    public void AQuickFlickBackFromTheTiltLimitTiltsToTheOtherLimit()
    {
        new CommandRunner(TextWriter.Null);
        DragRotation tilt = new GameObject("Tilt").AddComponent<DragRotation>();
        tilt.m_MaxXAngle = 10f;
        // After one frame at 0.3 the offset sits at the +10 limit; then the delta is set to -0.5
        // with no new message sent, and one frame later the offset must sit at the opposite limit
        // of -10.
        var touch = new MobileInput.C_TouchExtended { phase = TouchPhase.Moved, averageDeltaPosition = new Vector3(0.3f, 0f, 0f) };
        tilt.SendMessage("MESSAGE_OnDrag", touch);
        Step(1);
        Assert.Equal(10f, tilt.GetComponent<TransformOffset>().PrevRotationalOffset.y, 3);
        touch.averageDeltaPosition = new Vector3(-0.5f, 0f, 0f);
        Step(1);
        Assert.Equal(-10f, tilt.GetComponent<TransformOffset>().PrevRotationalOffset.y, 3);
    }

    [Fact]
    public void TheMapButtonTogglesTheMapAndClosingItUnpauses()
    {
        string[] lines = Run(kRoaming + "click MapButton\nshow MapScreenPanel\nclick MapButton\nquit\n");

        int open = Line(lines, "SwitchToGroup : 'MapScreen'");
        // Two lines after the switch the panel is reported active, and two lines later the second
        // click has switched back to Roaming.
        Assert.Contains("MapScreenPanel: active", lines[open + 2]);
        Assert.Contains("SwitchToGroup : 'Roaming'", lines[open + 4]);
        Assert.False(GameState.Paused);
        Assert.Equal("Roaming", GUIController.ActiveGroup.m_Name);
    }

    [Fact]
    public void ALockedObjectShowsItsLockedInfoAndARefusedOneDoesNothing()
    {
        // Chore_Cave is tapped first and must move neither the camera nor any location; the chase
        // then opens ChallengeLocked and never its inspection group.
        string[] lines = Run(kRoaming + "tap Chore_Cave\nwait 2\ntap Minigame_Chase\nwait 2\nshow LockedTitleLabel\nquit\n");

        Assert.DoesNotContain(lines, l => l.Contains("CaveTarget") || l.Contains("LocationCave"));
        Assert.True(Line(lines, "> tap Minigame_Chase") < Line(lines, "SwitchToGroup : 'ChallengeLocked'"));
        Line(lines, "LockedTitleLabel: active \"The Chase is locked\"");
        Assert.DoesNotContain(lines, l => l.Contains("InspectMinigame_Chase"));

        // With ChaseUnlocked saved as 1, the same tap opens the inspection group instead.
        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), "{\"int\": {\"ChaseUnlocked\": 1}, \"float\": {}, \"string\": {}}");
        lines = Run(kRoaming + "tap Minigame_Chase\nquit\n");
        Line(lines, "SwitchToGroup : 'InspectMinigame_Chase'");

        // A locked object whose camera target chains on to another opens no menu when the camera arrives.
        File.Delete(Path.Combine(m_Folder, "playerprefs.json"));
        // This run starts from no saved prefs, so the chase is locked again.
        Run(kRoaming + "quit\n");
        GameObject chase = GameObject.Find("Minigame_Chase");
        // The chase's camera target is chained on to the hub, then the touch is sent directly;
        // after 90 frames ChallengeLocked must still be the active group.
        chase.GetComponent<OTS_SetGUIGroupAndCameraTarget>().m_Target.m_TransitionTo = GameObject.Find("HubTarget").GetComponent<CameraTarget>();
        chase.SendMessage("MESSAGE_OnTouch");
        Step(90);
        Assert.Equal("ChallengeLocked", GUIController.ActiveGroup.m_Name);
    }

    [Fact]
    public void AChoreWithAnIntroAndNoBearMarkerStillBeginsItsInspection()
    {
        Run(kRoaming + "quit\n");
        ChoreObjectInfo bath = GameObject.Find("Chore_Bath").GetComponent<ChoreObjectInfo>();
        // An empty intro clip and no player marker: the bath must report an active inspection
        // straight after the touch, with no frame stepped.
        bath.m_IntoInspect = new AnimationClip();
        bath.GetComponent<OTS_SetGUIGroupAndCameraTarget>().m_Target.m_PlayerMarker = null;
        bath.MESSAGE_OnTouch();
        Assert.True(bath.InspectionActive);
    }

    [Fact]
    public void WorldCollectablesAreCountedSavedAndGoneOnceTheTargetIsReached()
    {
        // Two taps half a second apart: the acorn stays in the scene with its renderer off, and
        // the tracked count stands at 1.
        Run(kRoaming + "tap Acorn1\nwait 0.5\ntap Acorn1\nwait 0.5\nshow Acorn1\nquit\n");
        Assert.NotNull(GameObject.Find("Acorn1"));
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("AcornsCollected").value);
        Assert.False(GameObject.Find("Acorn1").GetComponent<MeshRenderer>().enabled);

        // The saved file is checked as text for the count of 2 once both acorns are gone.
        Run(kRoaming + "tap Acorn1\ntap Acorn2\nwait 0.5\nquit\n");
        Assert.Null(GameObject.Find("Acorn1"));
        Assert.Null(GameObject.Find("Acorn2"));
        Assert.Contains("\"AcornsCollected\": 2", File.ReadAllText(Path.Combine(m_Folder, "playerprefs.json")));

        // A run that stops before the chooser must still find neither acorn, so collected acorns
        // stay gone after loading the save.
        Run("wait 9\nquit\n");
        Assert.Null(GameObject.Find("Acorn1"));
        Assert.Null(GameObject.Find("Acorn2"));
    }

    [Fact]
    public void TouchesShowFeedbackAndAnActiveInfoNeedsNoChildYet()
    {
        Run("wait 9\ntap MaxChooser(Clone)\nquit\n");
        Assert.NotNull(GameObject.Find("TouchEffect(Clone)"));

        Run("wait 9\nquit\n");
        // Set before any child is chosen, since the script stops at the hub; the title lookup must
        // still give the treehouse's name.
        InspectableObjectManager.ActiveInfo = GameObject.Find("Treehouse").GetComponent<InspectableObjectInfo>();
        Assert.Equal("The Treehouse", InspectableObjectManager.GetRefOfType(InspectableObjectManager.eGameInfoDataType.Title).ToString());

        // With no object monitored the average award modifier is the neutral 1.
        foreach (InspectableObjectInfo info in Object.FindObjectsOfType<InspectableObjectInfo>())
        {
            InspectableObjectManager.instance.UnMonitor(info);
        }
        Assert.Equal(1f, InspectableObjectManager.AverageAwardModifier);
    }

    /// <summary>
    /// Counts stops; when m_WaitAgainOn is set it registers itself again from inside the callback,
    /// which the tests use to show that one registration serves one stop and a listener added
    /// during a stop waits for the next one.
    /// </summary>
    class StopListener : NavigationListener
    {
        public int m_Stops;
        public PetController m_WaitAgainOn;
        public void OnNavigationStop(GameObject target) { m_Stops++; if (m_WaitAgainOn != null) m_WaitAgainOn.AddNextStopListener(this); }
    }

    [Fact]
    public void AStopTellsEachListenerOnceAndAPetAtRestStopsAtATargetAboveIt()
    {
        Run(kRoaming + "tap Treehouse\nwait 8\nquit\n");
        PetController bear = PetManager.MainPetController;
        var again = new StopListener { m_WaitAgainOn = bear };
        var once = new StopListener();
        bear.AddNextStopListener(again);
        bear.AddNextStopListener(once);
        GameObject target = new GameObject("Target");
        target.transform.position = bear.Position;
        // The target is exactly where the bear stands, so the stop must reach both listeners at
        // once and only once each, with no frame stepped.
        bear.GoToTarget(target);
        Assert.Equal(new[] { 1, 1 }, new[] { again.m_Stops, once.m_Stops });

        // A target on a step above the resting pet is out of reach but needs no walk.
        target.transform.position = bear.Position + Vector3.up;
        // Only the listener that registered again hears this second stop, so its count becomes 2
        // while the other stays at 1.
        bear.GoToTarget(target);
        Step(2);
        Assert.Equal(new[] { 2, 1 }, new[] { again.m_Stops, once.m_Stops });

        // The same for a pet moved by its animation's root motion, at rest after a short path.
        GameObject pet = new GameObject("RootMotionPet");
        PetControllerRootMotion root = pet.AddComponent<PetControllerRootMotion>();
        root.Animator = pet.AddComponent<Animator>();
        root.Target = pet;
        BezierSpline path = new GameObject("ShortPath").AddComponent<BezierSpline>();
        path.Reset();
        // Four points 0.03 apart along z make a path 0.09 long, short enough to finish within the
        // 30 frames stepped below.
        path.m_Points = new[] { Vector3.zero, new Vector3(0f, 0f, 0.03f), new Vector3(0f, 0f, 0.06f), new Vector3(0f, 0f, 0.09f) };
        var stops = new StopListener { m_WaitAgainOn = root };
        root.AddNextStopListener(stops);
        root.GoToTarget(path);
        Step(30);
        Assert.Equal(1, stops.m_Stops);
        // One unit above the path's last point, where the pet rests after its walk.
        target.transform.position = new Vector3(0f, 1f, 0.09f);
        root.GoToTarget(target);
        Step(2);
        Assert.Equal(2, stops.m_Stops);
    }

    [Fact]
    public void AForcedFinishLeavesTheNextTransitionWholeAndAStoppedShakeStops()
    {
        Run(kRoaming + "quit\n");
        // The fade state is private, so its progress is read by reflection.
        FieldInfo fadeState = typeof(ScreenFade).GetField("m_FadeState", BindingFlags.NonPublic | BindingFlags.Instance);
        // A move to the treehouse is cut short after 26 frames, then a faded move back is queued:
        // two frames later no fade may be running yet, but within 25 more frames one must have
        // started.
        Controller.QueueTarget(GameObject.Find("TreehouseTarget").GetComponent<CameraTarget>());
        Step(26);
        Controller.ForceFinishTransition();
        Step(20);
        Controller.QueueTarget(GameObject.Find("HubTarget").GetComponent<CameraTarget>(), new ScreenFade.ScreenFadeParams(0.3f, 0.3f, 0.1f, Color.white));
        Step(2);
        Assert.Equal(ScreenFade.eFadeState.None, fadeState.GetValue(ScreenFade.Instance));
        Step(25);
        Assert.NotEqual(ScreenFade.eFadeState.None, fadeState.GetValue(ScreenFade.Instance));

        // Sway is disabled and 30 frames pass so the camera stands still; that position is the
        // baseline for the shake.
        Camera.main.GetComponent<Sway>().enabled = false;
        Step(30);
        Vector3 rest = Camera.main.transform.position;
        GameObject bear = GameObject.Find("BearModel(Clone)");
        // Without the object cast, the literal 0 would convert to SendMessageOptions and select
        // the other SendMessage overload.
        bear.SendMessage("CameraShakeStart", (object)0);
        Step(2);
        Assert.NotEqual(rest, Camera.main.transform.position);
        bear.SendMessage("CameraShakeStop", (object)0);
        // After the stop the camera must be exactly at rest on every one of the next ten frames,
        // with no easing back.
        for (int i = 0; i < 10; ++i)
        {
            Step(1);
            Assert.Equal(rest, Camera.main.transform.position);
        }
    }

    [Fact]
    public void AChainedTargetFadesEachTimeItsChainRuns()
    {
        Run(kRoaming + "quit\n");
        FieldInfo fadeState = typeof(ScreenFade).GetField("m_FadeState", BindingFlags.NonPublic | BindingFlags.Instance);
        CameraTarget treehouse = GameObject.Find("TreehouseTarget").GetComponent<CameraTarget>(), hub = GameObject.Find("HubTarget").GetComponent<CameraTarget>();
        treehouse.m_TransitionTo = hub;
        // The hub target gets a white screen fade, so the fade can only come from the chained
        // step.
        hub.m_ScreenFade = new ScreenFade.ScreenFadeParams(0.3f, 0.3f, 0.1f, Color.white);
        for (int run = 0; run < 2; ++run)
        {
            // Two runs, so the fade must appear again when the same chain runs a second time.
            Assert.True(Controller.QueueTarget(treehouse));
            bool faded = false;
            for (int i = 0; i < 90; ++i)
            {
                Step(1);
                // Records whether the fade was ever seen in FadingIn while the treehouse was still
                // the current target during the 90 frames.
                faded |= Controller.CurrentTarget == treehouse && ScreenFade.eFadeState.FadingIn.Equals(fadeState.GetValue(ScreenFade.Instance));
            }
            // The chained step to the hub fades in on its way.
            Assert.True(faded && Controller.CurrentTarget == hub, "run " + run);
        }
    }

    [Fact]
    public void AShakeStopsAsItsLastEntryEndsSoTheNextPlaysAndALongSwayRunsOnSmoothly()
    {
        Run(kRoaming + "quit\n");
        Camera.main.GetComponent<Sway>().enabled = false;
        Step(30);
        Vector3 rest = Camera.main.transform.position;
        Shake shake = Camera.main.GetComponent<Shake>();
        AnimationCurve none = AnimationCurve.Linear(0f, 0f, 0.05f, 0f);
        shake.Play(new Shake.C_ShakeInfo { m_XCurve = AnimationCurve.Linear(0f, 0.1f, 0.05f, 0.1f), m_YCurve = none, m_ZCurve = none });
        Step(3);
        // The second shake plays three frames after the first; a distance above 0.1 can only come
        // from its 0.2 x offset, not from the first shake's 0.1.
        shake.Play(new Shake.C_ShakeInfo { m_XCurve = AnimationCurve.Linear(0f, 0.2f, 0.05f, 0.2f), m_YCurve = none, m_ZCurve = none });
        Step(1);
        Assert.True(Vector3.Distance(rest, Camera.main.transform.position) > 0.1f);

        // A speed-3 axis is advanced 4000 times, and no single update may move the offset by 0.11
        // or more.
        var axis = new Sway.C_SwayAxisVariables { m_Speed = 3f };
        float last = axis.SwayOffset, jump = 0f;
        for (int i = 0; i < 4000; ++i)
        {
            axis.UpdateTrack();
            jump = Mathf.Max(jump, Mathf.Abs(axis.SwayOffset - last));
            last = axis.SwayOffset;
        }
        Assert.True(jump < 0.11f, "jump " + jump);
    }

    [Fact]
    public void ANewCurveLeavesThePathBeforeItAndALoopedPathMirrorsAcrossItsJoin()
    {
        BezierSpline path = new GameObject("Path").AddComponent<BezierSpline>();
        path.Reset();
        // After point 2 moves and point 3 becomes mirrored, adding a curve must leave point 2 as
        // it is; point 4 mirrors (3, 1, 0) about point 3, and (5, -1, 0) places that point at (4,
        // 0, 0).
        path.SetControlPoint(2, new Vector3(3f, 1f, 0f));
        path.SetControlPointMode(3, BezierControlPointMode.Mirrored);
        path.AddCurve();
        Assert.Equal(new Vector3(3f, 1f, 0f), path.GetControlPoint(2));
        Assert.Equal(new Vector3(5f, -1f, 0f), path.GetControlPoint(4));

        path.SetControlPointMode(0, BezierControlPointMode.Mirrored);
        path.Loop = true;
        path.SetControlPoint(1, new Vector3(1f, 1f, 0f));
        // Across the loop's join, moving point 1 to (1, 1, 0) must put the second-to-last point at
        // its mirror (1, -1, 0).
        Assert.Equal(new Vector3(1f, -1f, 0f), path.GetControlPoint(path.ControlPointCount - 2));
    }
}
