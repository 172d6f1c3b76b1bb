/*
 * Declares cloud sync operations, reporting completion and cloud-side changes through callbacks.
 */
using System;

namespace com.veldefen.cloud.sync
{
	public interface CloudSyncInterface
	{
		void syncAllData(Action finished, Action cloudSyncChange);
		void setLastLevel();
		void sendAllLevelsToCloud();
		void syncLevelScore(Action cloudSyncChange);
	}
}
