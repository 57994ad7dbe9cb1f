/*
 * Base for waypoint areas. It stores a centre and radius for JSON, keeps the squared radius for
 * cheap containment tests, and holds the pathfinding system that subclasses query.
 * SetHumanOrientation passes a HumanPresenter to any subscribers.
 */
using System;
using PathfindingSystem.Hierarchical;
using PlayFab.Json;
using UnityEngine;

namespace PathfindingSystem {
    public abstract class WaypointController {
        public abstract Vector3 GetPosition();
        public abstract Node GetNode();
        public abstract bool ContainsPosition(Vector3 position);

        [JsonProperty("cp")]
        public Vector3 CenterPosition {
            get { return _position; }
            set { _position = value; }
        }

        protected float _radius;

        protected float _sqrRadius;
        [JsonProperty("r")]
        public float Radius {
            get { return _radius; }
            // This is the only place _sqrRadius changes, so assigning _radius directly leaves it
            // stale. Example: radius 3 stores 9.
            set { _radius = value; _sqrRadius = value * value; }
        }

        protected CityPathfindingSystem _pathfindingSystem;
        protected Vector3 _position;
        public event Action<HumanPresenter> SetHumanOrientationEvent;

        protected WaypointController(CityPathfindingSystem pathfindingSystem, Vector3 position, float radius) {
            _pathfindingSystem = pathfindingSystem;
            _position = position;
            Radius = radius;
        }

        public virtual void Init(CityPathfindingSystem pathfindingSystem) {
            _pathfindingSystem = pathfindingSystem;
        }

        public void SetHumanOrientation(HumanPresenter human) {
            if (SetHumanOrientationEvent != null) { 
                SetHumanOrientationEvent(human);
            }
        }
    }
}
