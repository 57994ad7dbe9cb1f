/*
 * Shows a tutorial pointer of a given PointerType at a target Transform found in the context. The
 * pointer is either placed at once or flown in from StartPoint over FlyTime, with UI targets
 * addressed by RectTransform and other objects by world position. OnStart sets Failed first, so a
 * missing key or target ends the node failed. Otherwise the node is running or, for an instant
 * untimed pointer, has already succeeded. Tick ends the node by Time or, when Time is zero or
 * less, by FlyTime, and OnStop hides the pointer once one was acquired.
 */
using System;
using Behaviour;
using Core.Data;
using UnityEngine;

namespace TutorialSystem.Tasks
{
    /// <summary>
    /// Показывает указательную стрелку.
    /// В качестве флая - используется общий контроллер.
    /// </summary>
    [Serializable]
    [CoreEditor.Category("Hints")]
    public class ShowPointer : TreeNode
    {
        #region Public properties

        public PointerType PointerType;

        public float Time;
        public string TargetObjectKey;
        public float Angle;

        public Vector2 StartPoint;

        /// <summary>
        /// Flight duration in seconds; zero or less places the pointer without flight.
        /// </summary>
        public float FlyTime = 0.1f;
        public Vector2 OffSet;

        public float Scale = 1f;

        public bool HideOnFinish;

        #endregion

        #region Private fields

        /// <summary>
        /// Seconds since OnStart, shared by both end checks in Tick.
        /// </summary>
        private float _currTime;

        /// <summary>
        /// Set only once the target is found, so OnStop skips hiding when the node failed before
        /// that.
        /// </summary>
        [NonSerialized] private PointerControllerTutorial _pointerController;

        #endregion

        public ShowPointer()
        {
            _currTime = 0f;
        }

        #region Overrides

        protected override void OnStart()
        {
            // The key is replaced with its evaluated form, so a restart evaluates that result
            // again.
            TargetObjectKey = Context.EvaluateKey(TargetObjectKey);
            _currTime = 0f;
            SetState(NodeState.Failed);

            if (string.IsNullOrEmpty(TargetObjectKey))
            {
                return;
            }

            var targetObject = Context.Evaluate<Transform>(TargetObjectKey);

            if (targetObject == null)
            {
                return;
            }

            _pointerController = PointerControllerTutorial.Current(PointerType);

            // Without flight, the pointer appears in place and the Time check below decides
            // between Succeed and Running.
            if (FlyTime <= 0f)
            {
                if (targetObject.transform is RectTransform)
                {
                    _pointerController.ShowPointer(targetObject.transform as RectTransform, OffSet, Angle, Scale);
                }
                else
                {
                    _pointerController.ShowPointer(targetObject.transform.position, OffSet, Angle, Scale);
                }
            }
            else
            {
                if (targetObject.transform is RectTransform)
                {
                    _pointerController.ShowPointerWithFly(targetObject.transform as RectTransform, OffSet, StartPoint,
                                                          FlyTime, Angle, Scale);
                }
                else
                {
                    _pointerController.ShowPointerWithFly(targetObject.transform.position, OffSet, StartPoint, FlyTime,
                                                          Angle, Scale);
                }

                // A flying pointer always runs, even with Time zero or less, so Tick can end it
                // after FlyTime.
                SetState(NodeState.Running);
                return;
            }

            // A Time of zero or less with no flight leaves the pointer shown and succeeds at once.
            if (Time <= 0f)
            {
                SetState(NodeState.Succeed);
                return;
            }

            SetState(NodeState.Running);
        }

        public override NodeState Tick(float dt)
        {
            // Example: with Time 0, FlyTime 0.1 and ticks of 0.04, the node ends on the third tick
            // (about 0.12). With Time 3 it ends on the first tick past 3 seconds.
            _currTime += dt;

            // The duration check comes first. Only a positive Time can hide the pointer through
            // HideOnFinish.
            if (_currTime > Time && State == NodeState.Running && Time > 0f)
            {
                if (HideOnFinish)
                {
                    _pointerController.HidePointer();
                }

                return SetState(NodeState.Succeed);
            }

            // When Time is zero or less, the node ends once elapsed time passes FlyTime and
            // the pointer stays shown.
            if (_currTime > FlyTime && State == NodeState.Running && Time <= 0f)
            {
                return SetState(NodeState.Succeed);
            }

            return State;
        }

        private void OnFlyFinish()
        {
        }

        /// <summary>
        /// Whenever OnStop runs, the pointer is hidden regardless of HideOnFinish.
        /// </summary>
        protected override void OnStop()
        {
            if (_pointerController != null)
            {
                _pointerController.HidePointer();
            }
        }

        #endregion
    }
}
