/*
 * Plays the intro and game scenes through text commands and checks object state and printed lines:
 * the intro fading into the game, timed chapters of pieces, despawn and respawn, the tower's wait,
 * pointer dragging and turning, and edge scrolling. Each test starts a scene by build index and
 * moves time with wait commands or single Engine.Frame calls. Pieces are found by clone names such
 * as Stone1(Clone), so a null lookup means that piece has not spawned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class IntroTests : Session
{
    [Fact]
    public void VideoEndFadesToBlackAndLoadsTheGame()
    {
        Scenes.Start(0);
        Run("wait 3.3");
        // Taken before the load so the fade's final alpha can still be read once scene 1 has
        // replaced the intro.
        var overlay = Object.FindFirstObjectByType<Image>();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Run("wait 0.3");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1f, overlay.color.a);
        Assert.Contains("Loading next scene with index 1", Log);
        Assert.NotNull(Find("Spawner"));
        // The intro's AudioManager survives; the game scene's removes itself.
        Assert.Contains("Multiple instances of AudioManager detected. Destroying duplicate.", Log);
        Assert.Single(Object.FindObjectsByType<AudioManager>(FindObjectsSortMode.None));
    }

    [Fact]
    public void FrameRateIsCappedAt60()
    {
        Scenes.Start(0);
        Run("wait 0.1");
        var before = Time.time;
        Engine.Frame();
        // With the cap, deltaTime is 1/60 ≈ 0.0167 s; the stub's fallback of 30 would give 0.0333
        // and fail at four decimals.
        Assert.Equal(1 / 60f, Time.time - before, 4);
    }
}

public class SpawnTests : Session
{
    [Fact]
    public void ChaptersSpawnInTurnUpToTheLaunchedLastPiece()
    {
        Scenes.Start(1);
        Run("wait 4.2");
        Assert.NotNull(Stone(2));
        // Chapter two waits for the tower, which stands 5 s in.
        Assert.Null(Stone(3));
        // Steps single frames, at most 900, until the ninth piece appears, so a stalled spawner
        // fails the asserts rather than hanging.
        for (var frames = 0; Stone(9) == null && frames < 900; frames++) Engine.Frame();
        for (var number = 1; number <= 8; number++) Assert.NotNull(Stone(number));
        Assert.Equal(new Vector2(100, -100), Stone(9).GetComponent<Rigidbody2D>().linearVelocity);
        Run("wait 1.1");
        Assert.Contains("End Game", Log);
    }

    [Fact]
    public void DespawnedPieceRespawnsAtTheSpawnerBeforeTheNextOne()
    {
        Scenes.Start(1);
        Run("hold leftCtrl", "press s", "release leftCtrl");
        var piece = Stone(1);
        Assert.NotNull(piece);
        // Given a position and a falling velocity that the despawn and respawn must both undo.
        piece.transform.position = new Vector3(3, -15, 0);
        piece.GetComponent<Rigidbody2D>().linearVelocity = new Vector2(0, -5);
        Run("trigger Stone1(Clone) Despawner");
        Assert.Contains("Despawned", Log);
        Assert.False(piece.activeInHierarchy);
        Assert.Equal(Vector2.zero, piece.GetComponent<Rigidbody2D>().linearVelocity);
        Run("wait 2.1");
        Assert.True(piece.activeInHierarchy);
        Assert.Equal(Find("Spawner").transform.position, piece.transform.position);
        Assert.Null(Stone(2));
    }

    [Fact]
    public void TowerStandsFiveSecondsAfterTheFloorIsClear()
    {
        Scenes.Start(1);
        var spawner = Get<Spawner>("Spawner");
        Run("wait 4.2", "touch Stone1(Clone) Floor", "wait 6");
        Assert.False(spawner.TowerStanding);
        Assert.Null(Stone(3));
        Run("part Stone1(Clone) Floor", "wait 4.9");
        Assert.False(spawner.TowerStanding);
        // Holding the button restarts the wait.
        Run("down Floor", "wait 1", "up Floor", "wait 1");
        // Without a restart 6.9 s would have passed since the floor cleared; counting from the
        // press it is only 2 s.
        Assert.False(spawner.TowerStanding);
        // From the press this makes 5.5 s, past the five-second wait; from the release it would be
        // only 4.5 s, so the count runs from the press.
        Run("wait 3.5");
        Assert.True(spawner.TowerStanding);
        Assert.NotNull(Stone(3));
    }
}

public class PointerTests : Session
{
    [Fact]
    public void DraggedPieceFollowsThePointerAndRotates()
    {
        // Through the intro, whose settings set 60 frames a second.
        Scenes.Start(0);
        Run("wait 3.6");
        SpawnTwo();
        var body = Stone(1).transform.GetComponentsInChildren<SpriteRenderer>()[0];
        var rb = Stone(1).GetComponent<Rigidbody2D>();
        Run("mouse 960 756", "enter Stone1(Clone)");
        Assert.Equal(Color.grey, body.color);
        // The pointer moves 108 px along each axis and, a second later, the held piece sits at (1,
        // 1) with gravity off.
        Run("down Stone1(Clone)", "mouse 1068 648", "wait 1");
        Assert.Equal(0, rb.gravityScale);
        Assert.Equal(1, rb.position.x, 2);
        Assert.Equal(1, rb.position.y, 2);
        Run("hold q", "wait 0.5", "release q");
        var turned = rb.rotation;
        Assert.InRange(turned, 96, 104);
        // Each notch turns once, not at every physics step.
        Run("scroll 1", "scroll 1", "wait 0.1");
        Assert.Equal(turned + 16, rb.rotation, 2);
        // Six frames hold one with no physics step; its notch is kept for the next step.
        for (var i = 0; i < 6; i++) Run("scroll 1");
        Run("wait 0.1");
        Assert.Equal(turned + 64, rb.rotation, 2);
        // The tint stays while held off the piece, until release.
        Run("exit Stone1(Clone)");
        Assert.Equal(Color.grey, body.color);
        Run("up Stone1(Clone)");
        Assert.Equal(1, rb.gravityScale);
        Assert.Equal(Color.white, body.color);
    }

    [Fact]
    public void RightButtonNeitherGrabsNorReleases()
    {
        Scenes.Start(1);
        SpawnTwo();
        var item = Stone(1).GetComponent<DragableItem>();
        Run("down Stone1(Clone) right");
        Assert.False(item.IsGrabbed);
        // The left press grabs, and the right release leaves that grab in place.
        Run("down Stone1(Clone)", "up Stone1(Clone) right");
        Assert.True(item.IsGrabbed);
    }

    [Fact]
    public void EdgeScrollingMovesCameraAndFollowersWithinClamps()
    {
        Scenes.Start(1);
        Transform camera = Find("MainCamera").transform, spawner = Find("Spawner").transform;
        Run("mouse 960 1000", "wait 1");
        Assert.InRange(camera.position.y, 1, 6);
        Run("wait 6");
        // After 7 s the camera holds at its clamp of 40, and the spawner stays 2 units above it.
        Assert.Equal(40, camera.position.y);
        Assert.Equal(42, spawner.position.y, 3);
        Run("mouse 960 540", "wait 2");
        var rest = camera.position.y;
        Run("wait 1");
        Assert.Equal(rest, camera.position.y);
        Run("mouse 960 100", "wait 8");
        // Near the opposite edge the camera falls back to its lower clamp of 0, with the spawner
        // at 2.
        Assert.Equal(0, camera.position.y);
        Assert.Equal(2, spawner.position.y, 3);
    }
}
