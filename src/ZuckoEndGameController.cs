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
			waitTime = 0.263f;
		}
		base.transform.localScale = ((base.transform.position.x < position.x) ? forwardZuckoOrientation : backwardZuckoOrientation);
		goalPosition = position;
	}

	public void UpdateGoalPosition(Vector3 position)
	{
		if (targetEndSet)
		{
			base.transform.localScale = ((base.transform.position.x < position.x) ? forwardZuckoOrientation : backwardZuckoOrientation);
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
			float num = 1.1f * Time.fixedDeltaTime;
			if (base.transform.localScale.x > 0f)
			{
				base.transform.position += Vector3.right * num;
				if (base.transform.position.x >= goalPosition.x)
				{
					FinishedEndWalking();
				}
			}
			else
			{
				base.transform.position -= Vector3.right * num;
				if (base.transform.position.x <= goalPosition.x)
				{
					FinishedEndWalking();
				}
			}
		}
	}

	public void FinishedEndWalking()
	{
		if (targetEndSet)
		{
			animationController.StopWalking(ZuckoFinishedMoving);
			SetZuckosOrientation();
			soundController.PlayStopWalking();
			targetEndSet = false;
		}
	}
}
