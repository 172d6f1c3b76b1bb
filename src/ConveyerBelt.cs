/*
 * Moves a ball, and optionally zucko, along a belt while looping two top sprites and an optional
 * bottom pair that runs the other way. Before ExecuteControl, contact alone drags the ball;
 * afterwards Update carries it and the camera is steered. When riding, zucko first walks to the
 * left border, and the belt carries it only once that walk and the camera move have both reported
 * back; passing the right border then ends control. Otherwise, leaving the belt ends control at
 * once.
 */
using UnityEngine;

public class ConveyerBelt : ControlObjectResume {
    /// <summary>
    /// Added to a sprite width to give the spacing between a pair's segments, slightly under one
    /// width.
    /// </summary>
    const float BELT_OFFSET = -0.28823f;
    
    [SerializeField] private TheBall ball;
    [SerializeField] private CameraController cameraController;

    [SerializeField] private bool shouldMoveCamera;
    [SerializeField] private float cameraZPosition;

    [SerializeField] private bool shouldRidePlayer;
    [SerializeField] private Transform rideCallLimit;

    [SerializeField] private Transform cameraLookAtEnd;

    [SerializeField] private Collider2D colliderOfBelt;
    [SerializeField] private Vector3 speed;
    [SerializeField] private SpriteRenderer topPart1;
    [SerializeField] private SpriteRenderer topPart2;
    [SerializeField] private SpriteRenderer botPart1;
    [SerializeField] private SpriteRenderer botPart2;
    [SerializeField] private Transform rightBorder;
    [SerializeField] private Transform leftBorder;

    private bool hasBottomSide;
    private bool isCarryBall;
    private bool isZuckoIsRiding;
    private bool isControlActive;
    private bool isCarryingZucko;
    
    private bool isCameraReady;
    
    void Start() {
        hasBottomSide = botPart1 != null && botPart2 != null;
        // The second segment of each pair goes on the side the belt moves from: behind for the top
        // run, and ahead for the bottom run, which runs the other way. Example: rightward belt,
        // top width 4: topPart2 sits 3.71177 left of topPart1.
        if (speed.x > 0) {
            topPart2.transform.position = topPart1.transform.position - (topPart1.size.x + BELT_OFFSET) * Vector3.right;
            if (hasBottomSide) {
                botPart2.transform.position = botPart1.transform.position + (botPart1.size.x + BELT_OFFSET) * Vector3.right;
            }
        } else {                    
            topPart2.transform.position = topPart1.transform.position + (topPart1.size.x + BELT_OFFSET) * Vector3.right;
            if (hasBottomSide) {                
                botPart2.transform.position = botPart1.transform.position - (botPart1.size.x + BELT_OFFSET) * Vector3.right;
            }            
        }
    }

    /// <summary>
    /// Clears the control flags only; sprite positions, ball and zucko stay where they are.
    /// </summary>
    private void Reset() {
        isCarryBall = false;
        isZuckoIsRiding = false;
        isControlActive = false;
        isCarryingZucko = false;
        isCameraReady = false;
    }

    public override void ResetState() {
        Reset();
    }

    public override bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition) {        
        return colliderOfBelt.IsTouching(ballCollider);
    }
    
    public override void ExecuteControl(TheBall ball) {
        ball.EnableTrail(false);
        ball.ActiveWaiting(false);
        isControlActive = true;
        // Riding needs both ball and zucko left of rideCallLimit. Otherwise the pan takes the
        // ball's distance to the right border over belt speed: border x 10, ball x 4, speed
        // (2,0,0) gives 3.
        if (shouldRidePlayer && ball.transform.position.x < rideCallLimit.position.x && zucko.transform.position.x < rideCallLimit.position.x) {            
            isZuckoIsRiding = true;
            zucko.MoveZuckoTo(leftBorder.position, ZuckoArrived);
            cameraController.GoToCinematicView(leftBorder.position, cameraZPosition, 2, CameraArrived);                        
        } else if (shouldMoveCamera) {
            cameraController.GoToCinematicView(cameraLookAtEnd.position, cameraZPosition, (rightBorder.position.x - ball.transform.position.x) / speed.magnitude);
        }
    }
    
    /// <summary>
    /// This and ZuckoArrived can come in either order. Each sets its own flag and then checks, so
    /// only the later one starts the final pan.
    /// </summary>
    private void CameraArrived() {
        isCameraReady = true;
        MoveCameraIfEverythingReady();
    }

    private void ZuckoArrived() {
        zucko.SetStartTransportation();
        zucko.WaitInIdle();
        isCarryingZucko = true;
        MoveCameraIfEverythingReady();
    }
    
    private void MoveCameraIfEverythingReady() {
        if (isCameraReady && isCarryingZucko) {
            // Duration is zucko's remaining distance to the right border over belt speed.
            cameraController.GoToCinematicView(rightBorder.position, cameraZPosition, (rightBorder.position.x - zucko.transform.position.x) / speed.magnitude);
        }
    }

    private void OnCollisionExit2D(Collision2D col) {
        if (col.collider.tag.Equals("Ball")) {
            isCarryBall = false;
            // Velocity is handed over whenever control was active. When riding, finishing waits
            // for Update to see zucko pass the right border.
            if (isControlActive) {
                isControlActive = false;
                ball.SetVelocity(speed);
                if (!isZuckoIsRiding) {
                    ball.ContinueMotionFrom(ball.transform.position);
                    ControlFinished();
                }
            }
        }
    }

    private void OnCollisionStay2D(Collision2D col) {
        if (col.collider.tag.Equals("Ball")) {
            isCarryBall = true;
            // Once control is active, Update moves the ball instead, so the two never both move
            // it.
            if (!isControlActive) {
                ball.transform.position += speed * Time.deltaTime;
            }
        }
    }

    private void Update() {
        float deltaTime = Time.deltaTime;
        if (isCarryBall && isControlActive) {
            ball.transform.position += speed * deltaTime;
        }
        if (isCarryingZucko) {
            zucko.transform.position += speed * deltaTime;
            // Passing the right border ends the ride: carry flags clear, the ball resumes from
            // where it is, and control is reported finished.
            if (zucko.transform.position.x > rightBorder.position.x) {
                isCarryingZucko = false;
                isCarryBall = false;
                
                isZuckoIsRiding = false;
                zucko.SeFinishTransportation();
                ball.ContinueMotionFrom(ball.transform.position);
                ControlFinished();
            }
        }
        MoveBelt(deltaTime);                
    }

    /// <summary>
    /// Top segments move with speed and bottom ones against it. A segment more than half its width
    /// past the far border jumps to the trailing side of its partner, one width plus BELT_OFFSET
    /// away, so each pair loops. Example: rightward belt, width 4, right border x 10: topPart1 at x
    /// 12.1 moves to topPart2.x - 3.71177.
    /// </summary>
    private void MoveBelt(float deltaTime) {
        topPart1.transform.position += speed * deltaTime;
        topPart2.transform.position += speed * deltaTime;
        if (hasBottomSide) {
            botPart1.transform.position -= speed * deltaTime;
            botPart2.transform.position -= speed * deltaTime;
        }

        Vector3 rightBorderPosition = rightBorder.position;
        Vector3 leftBorderPosition = leftBorder.position;
        if (speed.x > 0) {
            if (topPart1.transform.position.x > topPart1.size.x / 2 + rightBorderPosition.x) {
                topPart1.transform.position = topPart2.transform.position - (topPart2.size.x + BELT_OFFSET) * Vector3.right;
            }
            if (topPart2.transform.position.x > topPart2.size.x / 2 + rightBorderPosition.x) {
                topPart2.transform.position = topPart1.transform.position - (topPart1.size.x + BELT_OFFSET) * Vector3.right;
            }

            if (hasBottomSide) {
                if (botPart1.transform.position.x < leftBorderPosition.x - botPart1.size.x / 2) {
                    botPart1.transform.position = botPart2.transform.position + (botPart2.size.x + BELT_OFFSET) * Vector3.right;
                }
                if (botPart2.transform.position.x < leftBorderPosition.x - botPart2.size.x / 2) {
                    botPart2.transform.position = botPart1.transform.position + (botPart1.size.x + BELT_OFFSET) * Vector3.right;
                }
            }
            
        } else {
            // Leftward belt: the same wrap, mirrored.
            if (topPart1.transform.position.x < leftBorderPosition.x - topPart1.size.x / 2) {
                topPart1.transform.position = topPart2.transform.position + (topPart2.size.x + BELT_OFFSET) * Vector3.right;
            }
            if (topPart2.transform.position.x < leftBorderPosition.x - topPart2.size.x / 2) {
                topPart2.transform.position = topPart1.transform.position + (topPart1.size.x + BELT_OFFSET) * Vector3.right;
            }
            
            if (hasBottomSide) {
                if (botPart1.transform.position.x > rightBorderPosition.x + botPart1.size.x / 2) {
                    botPart1.transform.position = botPart2.transform.position - (botPart2.size.x + BELT_OFFSET) * Vector3.right;
                }
                if (botPart2.transform.position.x > rightBorderPosition.x + botPart2.size.x / 2) {
                    botPart2.transform.position = botPart1.transform.position - (botPart1.size.x + BELT_OFFSET) * Vector3.right;
                }
            }
            
        }
    }
}
