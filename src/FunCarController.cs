using UnityEngine;

/// <summary>
/// The online car: FunCarControllerTrain driving in a match, where the camera, the pause and the ball
/// come from GameManager (NetworkPlayer sets RLCamera's target).
/// </summary>
public class FunCarController : FunCarControllerTrain {

    protected override void SetCameraTarget() {
    }

    protected override bool Paused {
        get { return GameManager.Instance.gamePause; }
    }

    protected override GameObject TargetBall {
        get { return GameManager.Instance.Ball; }
    }
}
