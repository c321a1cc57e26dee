/*
 * Checks a piece's cycle of warning, problematic and idle, with the particles, animation clip,
 * sound and log lines each state brings, plus how clicks and hover act on it, which pieces may be
 * warned, the end-game finale and stone contact sounds. Tests start the game scene, spawn pieces
 * with Ctrl+S, step time with wait commands and read components and the captured log. The three
 * fields are set only by StartWithAWarning, so only tests calling it use them.
 */
using UnityEngine;
using Xunit;

public class ProblemTests : Session
{
    ProblematicStatesController _piece;
    Animator _animator;
    ParticleSystem[] _particles;

    // Stone2 starts problematic.
    void StartWithAWarning()
    {
        Scenes.Start(1);
        SpawnTwo();
        Run("wait 0.1");
        _piece = Stone(2).GetComponent<ProblematicStatesController>();
        _animator = Stone(2).GetComponent<Animator>();
        // Children in order: index 0 plays in Warning, 1 in Problematic, 2 on returning to Idle.
        _particles = Stone(2).transform.GetComponentsInChildren<ParticleSystem>();
    }

    [Fact]
    public void WarningTurnsProblematicThenIdleAgain()
    {
        StartWithAWarning();
        var audio = Stone(2).GetComponent<AudioSource>();
        Assert.Equal(EProblemState.Warning, _piece.CurrentState);
        Assert.True(_particles[0].isPlaying);
        Assert.Equal("WarningAnim", _animator.Clip.name);
        Assert.True(audio.isPlaying && audio.loop);
        var started = 0;
        _piece.OnProblematicStart.AddListener(() => started++);
        // After these 5 s the warning has become Problematic, and 5 s more bring it back to Idle.
        Run("wait 5");
        Assert.Equal(EProblemState.Problematic, _piece.CurrentState);
        Assert.True(_particles[1].isPlaying);
        Assert.Equal("Problematic", audio.clip.name);
        Assert.NotEqual(Vector3.zero, Stone(2).transform.GetComponentsInChildren<SpriteRenderer>()[0].transform._local);
        Run("wait 5");
        Assert.Equal(EProblemState.Idle, _piece.CurrentState);
        Assert.True(_particles[2].isPlaying);
        // The listener was added during the warning and counts exactly one start over the 10 s.
        Assert.Equal(1, started);
        Assert.Contains("Sound: Defuse", Log);
    }

    [Fact]
    public void ClickCalmsAndHoverPlaysOnlyInIdle()
    {
        StartWithAWarning();
        var ended = 0;
        _piece.OnProblematicEnd.AddListener(() => ended++);
        Run("enter Stone2(Clone)");
        Assert.Equal("WarningAnim", _animator.Clip.name);
        // A click during the warning sends it straight to Idle, with the defuse sound.
        Run("down Stone2(Clone)", "up Stone2(Clone)");
        Assert.Equal(EProblemState.Idle, _piece.CurrentState);
        Assert.Contains("Sound: Defuse", Log);
        // Only leaving Problematic raises the end event.
        Assert.Equal(0, ended);
        // In Idle a fresh hover shows HoverAnim and plays the hover sound; leaving returns to the
        // Idle clip.
        Run("exit Stone2(Clone)", "enter Stone2(Clone)");
        Assert.Equal("HoverAnim", _animator.Clip.name);
        Assert.Contains("Sound: Hover on Stone2(Clone)", Log);
        Run("exit Stone2(Clone)");
        Assert.Equal("Idle", _animator.Clip.name);
    }

    [Fact]
    public void HeldOrWarningPieceCannotStartAWarning()
    {
        StartWithAWarning();
        // Down and up calm the piece; the second down keeps it held, which bars a new warning.
        Run("down Stone2(Clone)", "up Stone2(Clone)", "down Stone2(Clone)");
        Assert.False(_piece.CanStartProblematic());
        _piece.StartWarning();
        Assert.Equal(EProblemState.Idle, _piece.CurrentState);
        Run("up Stone2(Clone)");
        _piece.StartWarning();
        _piece.StartWarning();
        // The counts: one WARNING line from StartWithAWarning and one from the call after release;
        // one refusal while held and one for the repeat call, already in Warning.
        Assert.Equal(EProblemState.Warning, _piece.CurrentState);
        Assert.Equal(2, Count("Stone2(Clone) is now in WARNING"));
        Assert.Equal(2, Count("Stone2(Clone) cannot start warning phase"));
    }

    [Fact]
    public void TroublemakerWarnsOnlyEligiblePieces()
    {
        Scenes.Start(1);
        // No timed spawns: only Ctrl+S brings pieces.
        Get<Spawner>("Spawner")._spawnTimer = 99;
        Run("wait 20.1");
        Assert.Contains("Warning: No problematic items found", Log);
        SpawnTwo();
        Run("wait 31");
        Assert.True(Count("Stone2(Clone) is now in WARNING") >= 2);
        Assert.Equal(0, Count("Stone1(Clone) is now in WARNING"));
    }
}

public class FinaleTests : Session
{
    /// <summary>
    /// Ctrl+E ends the game; the 1.1 s let the End Game line and the launch happen.
    /// </summary>
    static void EndTheGame() => Run("hold leftCtrl", "press e", "release leftCtrl", "wait 1.1");

    [Fact]
    public void FinaleLaunchesPiecesAndFadesInTheEnd()
    {
        Scenes.Start(1);
        SpawnTwo();
        EndTheGame();
        Assert.Contains("End Game", Log);
        Assert.Contains("Sound: Gong at", Log);
        foreach (var body in Object.FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.None))
        {
            Assert.Equal(0, body.gravityScale);
            // Every body has gravity off and moves at 400 along y.
            Assert.Equal(400, body.linearVelocity.y);
        }
        foreach (var piece in Object.FindObjectsByType<ProblematicStatesController>(FindObjectsSortMode.None))
        {
            Assert.False(piece.CanBeProblematic);
            Assert.Equal("Sfx", piece.GetComponent<AudioSource>().outputAudioMixerGroup.name);
        }
        Assert.False(Get<CameraMovement>("MainCamera").enabled);
        Assert.True(Find("CinemachineCamera").activeInHierarchy);
        Assert.False(Find("Troublemaker").activeInHierarchy);
        var music = Get<AudioSource>("Spawner");
        Assert.Equal("ZenLoop", music.clip.name);
        Assert.True(music.loop);
        // The zen loop starts near silent and is at full volume 4 s later.
        Assert.InRange(music.volume, 0, 0.1f);
        var canvas = Get<CanvasGroup>("EndCanvas");
        Assert.True(canvas.interactable && canvas.blocksRaycasts);
        var button = Get<SpriteRenderer>("EndButton");
        var collider = Get<BoxCollider2D>("EndButton");
        Assert.Equal(0, button.color.a);
        Run("wait 4");
        Assert.Equal(1, music.volume);
        Run("wait 6.5");
        Assert.InRange(canvas.alpha, 0.01f, 0.99f);
        Assert.InRange(button.color.a, 0.01f, 0.99f);
        // 10.5 s after the end wait, the canvas and button are mid-fade but the collider is still
        // off; 2 s more make it clickable and fully white.
        Assert.False(collider.enabled);
        Run("wait 2");
        Assert.True(collider.enabled);
        Assert.Equal(Color.white, button.color);
    }

    [Fact]
    public void EndButtonQuitsOnceClickable()
    {
        Scenes.Start(1);
        EndTheGame();
        Run("down EndButton", "up EndButton");
        Assert.False(Application.QuitRequested);
        // A click before the button has faded in does not quit; after 12.5 s it does.
        Run("wait 12.5", "down EndButton", "up EndButton");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void StoneContactPlaysOneThrottledSound()
    {
        Scenes.Start(1);
        SpawnTwo();
        // Within the first 0.5 s after the AudioManager woke.
        Run("touch Stone1(Clone) Stone2(Clone)", "part Stone1(Clone) Stone2(Clone)");
        Assert.Equal(0, Count("Playing stone sound"));
        // Both pieces hear the contact; the second is throttled.
        Run("wait 0.5", "touch Stone1(Clone) Stone2(Clone)");
        Assert.Equal(1, Count("Playing stone sound"));
        // Still touching, or touching what is not a stone: silent.
        Run("wait 0.5", "touch Stone1(Clone) Stone2(Clone)", "touch Stone1(Clone) Floor");
        Assert.Equal(1, Count("Playing stone sound"));
    }
}
