/*
 * Spaces numberOfBags copies of a template bag evenly leftwards from the right limit. On each
 * physics step it moves them all left by speed times the step, and any bag that passes the left
 * limit wraps back to the right.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class CarryingGarbageController : MonoBehaviour
{
    [SerializeField] private GameObject garbageBag;
    [SerializeField] private Transform leftLimit;
    [SerializeField] private Transform rightLimit;
    [SerializeField] [Range(0, 30)] private float speed;
    [SerializeField] private int numberOfBags;

    private List<GameObject> bags;

    private void Awake()
    {
        bags = new List<GameObject>();

        // Example: limits 10 apart with 5 bags give a gap of 2, so bags start at right, right - 2,
        // and so on down to right - 8.
        float gap = (rightLimit.position - leftLimit.position).magnitude / numberOfBags;
        bags.Add(garbageBag);
        garbageBag.transform.position = new Vector2(rightLimit.position.x, garbageBag.transform.position.y);
        for (int i = 1; i < numberOfBags; i++)
        {
            bags.Add(Instantiate(garbageBag, new Vector2(rightLimit.position.x - gap * i, garbageBag.transform.position.y), Quaternion.identity));
        }
    }

    private void FixedUpdate()
    {
        MoveAllBags(Time.fixedDeltaTime);
    }

    private void MoveAllBags(float deltaTime)
    {
        Vector3 distance = new Vector3(deltaTime * speed, 0, 0);
        foreach (var bag in bags)
        {
            bag.transform.position -= distance;
            if (bag.transform.position.x < leftLimit.position.x)
            {
                // The overshoot is kept, so a bag 0.1 past the left limit reappears 0.1 short of
                // the right limit and the spacing holds.
                bag.transform.position = new Vector3(rightLimit.position.x + bag.transform.position.x - leftLimit.position.x, bag.transform.position.y, 0);
            }
        }
    }
}
