/*
 * Chooses spawn and despawn waypoints for city agents. Spawn points are ranked either by weight
 * minus a share of past spawns or by distance from sell houses. Destroy points are ranked by how
 * near they are to a given human. While the city look is Interrior, points the camera can see are
 * skipped. Choosing a spawn point through the ranked search bumps its AgentsSpawns count, which
 * lowers its priority on later calls.
 */
using PathfindingSystem;
using UnityEngine;
using System.Collections.Generic;
using GameRolesBehaviourSystem;

public class SpawnDestroyCityController
{
    public List<SpawnPoint> SpawnPoints = new List<SpawnPoint>();
    public List<DestroyPoint> DestroyPoints = new List<DestroyPoint>();


    /// <summary>
    /// Initialises each spawn point, then each destroy point, in list order.
    /// </summary>
    public void Init()
    {
        for (int index = 0; index < SpawnPoints.Count; index++)
            SpawnPoints[index].Init();

        for (int index = 0; index < DestroyPoints.Count; index++)
            DestroyPoints[index].Init();
    }

    public WaypointController GetNextSpawnGameZone()
    {
        // Sums weights and spawn counts across all points so each priority is relative to the
        // whole set.
        var factor = 0;
        var totalAgents = 0;
        for (int index = 0; index < SpawnPoints.Count; index++)
        {
            factor += SpawnPoints[index].Weight;
            totalAgents += SpawnPoints[index].AgentsSpawns;
        }

        for (int index = 0; index < SpawnPoints.Count; index++)
            SpawnPoints[index].Priority = GetPriority(SpawnPoints[index].AgentsSpawns,
                                                      SpawnPoints[index].Weight,
                                                      factor,
                                                      totalAgents);

        // Sorts in descending order so the highest priority is tried first; this reorders the
        // shared list itself.
        SpawnPoints.Sort((SpawnPoint x, SpawnPoint y) => y.Priority.CompareTo(x.Priority));

        // Outside the Interrior look any point passes, so the top-ranked one is taken; inside, the
        // first point off camera wins.
        for (int index = 0; index < SpawnPoints.Count; index++)
        {
            if(Game.Controller.City.Look.Value!=LocationStates.Interrior || !Game.Controller.Camera.IsInView(SpawnPoints[index].Position))
            {
                SpawnPoints[index].AgentsSpawns++;
                return SpawnPoints[index].WaypointController;
            }
        }

        // When every point is visible, the top-ranked point is returned without counting the
        // spawn; an empty list throws here.
        return SpawnPoints[0].WaypointController;
    }

    /// <summary>
    /// Looks for the spawn point lying farthest from any sell house, checking each point and house
    /// pair.
    /// </summary>
    public WaypointController GetFurtherSpawnGameZone()
    {
        var target = Game.Controller.RouteBalancer.GetAllSellHouse();
        var distance = float.MaxValue;
        var maxDistance = float.MinValue;
        SpawnPoint sp = null;
        for (int index = 0; index < SpawnPoints.Count; index++)
        {
            for (int j = 0; j < target.Length; j++)
            {
                if (Game.Controller.City.Look.Value != LocationStates.Interrior
                    || !Game.Controller.Camera.IsInView(SpawnPoints[index].Position)
                       && Vector3.Distance(SpawnPoints[index].Position, target[j].TargetObject.transform.position) > maxDistance)
                {
                    distance = Vector3.Distance(SpawnPoints[index].Position, target[j].TargetObject.transform.position);
                    if (maxDistance < distance)
                    {
                        maxDistance = distance;
                        sp = SpawnPoints[index];
                    }
                }
            }
        }
        // With no match, falls back to the priority ranking, which counts the spawn itself.
        if (sp == null)
            return GetNextSpawnGameZone();
        sp.AgentsSpawns++;
        return sp.WaypointController;
    }

    public WaypointController GetRouteToDestroyZone(HumanPresenter human)
    {
        // Marks the human as waiting to be destroyed before a route is chosen.
        human.Controller.WaitDestroy.Set(true, false);

        for (int index = 0; index < DestroyPoints.Count; index++)
            DestroyPoints[index].Priority = Vector3.Distance(DestroyPoints[index].Position, human.Controller.Position.Value);


        // Ascending sort puts the nearest destroy point first.
        DestroyPoints.Sort((DestroyPoint x, DestroyPoint y) => x.Priority.CompareTo(y.Priority));

        for (int index = 0; index < DestroyPoints.Count; index++)
        {
            if (Game.Controller.City.Look.Value != LocationStates.Interrior || !Game.Controller.Camera.IsInView(DestroyPoints[index].Position))
            {
                // Points that IsReturnTrip flags for this human are passed over.
                if (!human.HumanMovementComponent.IsReturnTrip(DestroyPoints[index].Position))
                {
                    return DestroyPoints[index].WaypointController;
                }
            }
        }

        return DestroyPoints[0].WaypointController;
    }

    public float GetPriority(int agents, int weight, int totalWeight, int totalAgents)
    {
        // Uses integer arithmetic: agents 2, totalWeight 10 and totalAgents 4 give 20/4 = 5, times
        // 100 = 500, so a weight of 3 yields -497. With no spawns yet the penalty is zero.
        float factor = (totalAgents > 0) ? ((agents * totalWeight) / totalAgents) * 100 : 0;
        return weight - factor;
    }
}
