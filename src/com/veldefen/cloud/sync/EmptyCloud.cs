/*
 * A cloud sync that does nothing: a full sync reports it has finished at once, and cloudSyncChange
 * is never called.
 */
using System;

namespace com.veldefen.cloud.sync
{
	public class EmptyCloud : CloudSyncInterface
	{
		public void syncAllData(Action finished, Action cloudSyncChange)
		{
			finished?.Invoke();
		}

		public void setLastLevel()
		{
		}

		public void sendAllLevelsToCloud()
		{
		}

		public void syncLevelScore(Action cloudSyncChange)
		{
		}
	}
}
