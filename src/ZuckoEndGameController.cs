/*
 * Replaces the base class's timed walk with a walk stepped in FixedUpdate toward a goal that can
 * move while walking. The first move request starts the walk animation and the START_WALK_DELAY
 * wait, and later requests only retarget and re-face. Walking stops through FinishedEndWalking
 * once x reaches the goal.
 */
using VeldeFen.Debug;
using UnityEngine;

public class ZuckoEndGameController : ZuckoController
{
	private Vector2 goalPosition;

	private bool targetEndSet;

	private float waitTime;

	protected override void MoveZuckoToPosition(Vector3 position)
	{
		Log.D("Override MoveZuckoToPosition");
		if (!targetEndSet)
		{
			ChangeZuckoState(ZuckoStates.MOVING);
			animationController.StartWalking(delegate
			{
				soundController.PlayStartWalking();
			});
			targetEndSet = true;
			waitTime = START_WALK_DELAY;
		}
		transform.localScale = (transform.position.x < position.x) ? forwardZuckoOrientation : backwardZuckoOrientation;
		goalPosition = position;
	}

	public void UpdateGoalPosition(Vector3 position)
	{
		if (targetEndSet)
		{
			transform.localScale = (transform.position.x < position.x) ? forwardZuckoOrientation : backwardZuckoOrientation;
			goalPosition = position;
		}
		else
		{
			MoveZuckoToPosition(position);
		}
	}

	private void FixedUpdate()
	{
		if (targetEndSet)
		{
			if (waitTime > 0f)
			{
				waitTime -= Time.fixedDeltaTime;
				return;
			}
			// At WALKING_SPEED 1.1 and a 0.02 s fixed step, it moves 0.022 units per step. The
			// direction comes from the facing sign, and only x is compared with the goal.
			float step = WALKING_SPEED * Time.fixedDeltaTime;
			if (transform.localScale.x > 0f)
			{
				transform.position += Vector3.right * step;
				if (transform.position.x >= goalPosition.x)
				{
					FinishedEndWalking();
				}
			}
			else
			{
				transform.position -= Vector3.right * step;
				if (transform.position.x <= goalPosition.x)
				{
					FinishedEndWalking();
				}
			}
		}
	}

	public void FinishedEndWalking()
	{
		// The guard makes repeated calls harmless, so the stop animation and sound run once per
		// walk.
		if (targetEndSet)
		{
			animationController.StopWalking(ZuckoFinishedMoving);
			SetZuckosOrientation();
			soundController.PlayStopWalking();
			targetEndSet = false;
		}
	}
}
