/*
 * Shot contract: start and prepare a shot, aim by deltas, cancel aim with an optional callback,
 * and shoot.
 */
using System;
using UnityEngine;

namespace com.veldefen.input
{
    public interface IPlayerInput
    {
        void ShotInputStarted();

        void PrepareForShot();
        void Aim(Vector2 aimDelta);
        void AimCancel(Action cancelFinished = null);

        bool Shoot(Vector2 shootDelta);
    }
}
