/*
 * Runs the single-player training scene and checks the training car, its sound, the camera, the
 * ball's colour, goals and pause through input axes: Vertical drives, Horizontal steers, Fire1
 * boosts and Fire2 jumps. Each test starts with Training, which resets the engine and loads the
 * scene, so a test can call it again to start over.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class TrainingTests
{
    /// <summary>
    /// Looked up on each access, so they follow the new car after Training reloads the scene.
    /// </summary>
    static FunCarControllerTrain Car => Get<FunCarControllerTrain>("Player");
    static Rigidbody Body => Get<Rigidbody>("Player");

    static void Training() { Fresh(); Run("scene training", "wait 0.5"); }

    [Fact]
    public void DrivingBoostingJumpingAndSteeringMoveTheCar()
    {
        Training();
        // All four tires are on the ground after the half-second settle.
        Assert.Equal(4, Car.tiresOnGround);
        Run("axis Vertical 1", "wait 1.5");
        Assert.True(Car.zVel > 5 && Find("Player").transform.position.z > -22);
        Run("axis Fire1 1", "wait 0.2");
        // Boost starts the flame and the second audio source, and the boost gauge reads full.
        Assert.True(Car.speedboostON && Get<ParticleSystem>("BoostFlame").isPlaying && Car.GetComponents<AudioSource>()[1].isPlaying);
        Assert.Equal(1f, Find("BoostFill").GetComponent<Image>().fillAmount);
        Run("axis Fire1 0", "axis Horizontal 1", "wait 0.5");
        Assert.True(Find("Player").transform.eulerAngles.y > 5);
        Assert.True(Find("turnLF").transform.localRotation.eulerAngles.y > 5);
        Run("axis Horizontal 0", "axis Fire2 1", "wait 0.1");
        // Fire2 on the ground gives more than 10 upward speed and plays the third audio source.
        Assert.True(Body.velocity.y > 10 && Car.GetComponents<AudioSource>()[2].isPlaying);
        Assert.True(Get<CarSoundTrain>("Player").ad[0].pitch > 0.5f);
    }

    [Fact]
    public void TheBallIsPushedColouredByHalfAndBroughtBackAfterAGoal()
    {
        Training();
        var ball = Find("Ball");
        var flare = ball.GetComponentInChildren<LensFlare>();
        Run("axis Vertical 1", "wait 3");
        Assert.True(ball.GetComponent<Rigidbody>().velocity.z > 5);
        // After the car pushes the ball its flare is orange (204,91,0); placed at z = -20 it turns
        // purple (157,0,157).
        Assert.Equal(new Color(204 / 255f, 91 / 255f, 0), flare.color, new ColorEq());
        Place(ball, 0, 2, -20);
        Run("wait 0.6");
        Assert.Equal(new Color(157 / 255f, 0, 157 / 255f), flare.color, new ColorEq());
        // At z = 60 it scores: the ball is hidden and play is paused for 5 s, then the ball
        // returns to (0, 2, 0) with a white flare.
        Place(ball, 0, 2, 60);
        Run("axis Vertical 0", "wait 0.1");
        Assert.False(ball.activeSelf);
        Assert.True(TrainingManager.Instance.gamePause);
        Run("wait 5");
        Assert.True(ball.activeSelf && !TrainingManager.Instance.gamePause);
        Assert.Equal(new Vector3(0, 2, 0), ball.transform.position);
        Assert.Equal(Color.white, flare.color, new ColorEq());
    }

    [Fact]
    public void TheCameraFollowsTheBallThenTheCar()
    {
        Training();
        var cam = Find("Main Camera").transform;
        // The default view sits beyond z = -25 looking along +z; after ChangeCamera it trails the
        // car at 9 to 11 units of horizontal distance.
        Assert.True(cam.position.z < -25 && cam.forward.z > 0.9f);
        Run("click TrainingManager ChangeCamera", "axis Horizontal 1", "axis Vertical 1", "wait 3");
        var car = Find("Player").transform;
        Assert.InRange(Vector3.Distance(new Vector3(cam.position.x, 0, cam.position.z), new Vector3(car.position.x, 0, car.position.z)), 9, 11);
        Assert.True(Vector3.Dot(cam.forward, car.forward) > 0.5f);
    }

    [Fact]
    public void AFirstJumpNeedsTwoWheelsDownAndASecondComesInItsWindow()
    {
        Training();
        // Returns the change in upward speed over 0.04 s of Fire2.
        float Press() { float before = Body.velocity.y; Run("axis Fire2 1", "wait 0.04"); return Body.velocity.y - before; }
        Place(Find("Player"), 0, 10, -25);
        Run("wait 0.1");
        // At height 10 the car is falling and the press does not jump; after landing it does, a
        // second press 0.6 s later still jumps, and one 0.3 s after that does not.
        Assert.True(Press() < 0);
        Run("axis Fire2 0", "wait 2");
        Assert.True(Press() > 15);
        Run("axis Fire2 0", "wait 0.6");
        Assert.True(Press() > 15);
        Run("axis Fire2 0", "wait 0.3");
        Assert.True(Press() < 0);
    }

    [Fact]
    public void BoostInTheAirTurnsTheCarToTheBallAndAHighJumpPullsTowardIt()
    {
        Training();
        Place(Find("Player"), 20, 10, -25);
        // Boost in the air turns the car to face the ball within about 18 degrees (dot above
        // 0.95).
        Run("axis Fire1 1", "wait 0.5");
        Vector3 toBall = (Find("Ball").transform.position - Find("Player").transform.position).normalized;
        Assert.True(Vector3.Dot(Find("Player").transform.forward, toBall) > 0.95f);
        Training();
        // After a first jump, a press high in the air adds over 35 upward speed and some speed
        // along +z.
        Run("axis Fire2 1", "wait 0.04", "axis Fire2 0");
        Place(Find("Player"), 0, 30, -25);
        Run("wait 0.6");
        float before = Body.velocity.y;
        Run("axis Fire2 1", "wait 0.02");
        Assert.True(Body.velocity.y - before > 35 && Body.velocity.z > 1);
        // The training scene has no _GameManager object.
        Assert.Empty(GameObject.FindGameObjectsWithTag("Untagged").Where(g => g.name == "_GameManager"));
    }

    [Fact]
    public void ReverseShovesOnlyRightAfterDriving()
    {
        Training();
        // Reversing right after 3.1 s of driving gives a shove past -15; reversing from rest stays
        // above -8.
        Run("axis Vertical 1", "wait 3.1", "axis Vertical -1", "wait 0.3");
        Assert.True(Car.zVel < -15);
        Training();
        Run("wait 1", "axis Vertical -1", "wait 0.3");
        Assert.True(Car.zVel > -8);
    }

    [Fact]
    public void AnUpsideDownCarIsTurnedUprightAfterTenSeconds()
    {
        Training();
        Find("Player").transform.rotation = Quaternion.Euler(0, 0, 180);
        // The car is still upside down at 9 s and upright by 11 s.
        Run("wait 9");
        Assert.True(Find("Player").transform.up.y < 0);
        Run("wait 2");
        Assert.True(Find("Player").transform.up.y > 0.99f);
    }

    [Fact]
    public void ThePauseHoldsTheCarAndStopsTheBoost()
    {
        Training();
        Run("axis Fire1 1", "wait 0.1");
        // Pausing stops a running boost and holds the car below 4 even with throttle on.
        TrainingManager.Instance.gamePause = true;
        Run("axis Vertical 1", "wait 1");
        Assert.False(Car.speedboostON || Get<ParticleSystem>("BoostFlame").isPlaying);
        Assert.True(Body.velocity.magnitude < 4);
    }
}

/// <summary>
/// Compares RGB only, by the sum of absolute differences under 0.01, and ignores alpha; the
/// constant hash leaves the decision to Equals.
/// </summary>
class ColorEq : System.Collections.Generic.IEqualityComparer<Color>
{
    public bool Equals(Color a, Color b) => System.Math.Abs(a.r - b.r) + System.Math.Abs(a.g - b.g) + System.Math.Abs(a.b - b.b) < 0.01f;
    public int GetHashCode(Color c) => 0;
}
