/*
 * Keeps the player's dead drop suitcases: a list of unopened owned cases, at most one opened case
 * whose cards wait to be collected, and the generator that fills a case when it is opened. Init
 * restores both from saved state and creates the generator, so it must run before any case is
 * opened; GetState takes a snapshot of the same data for saving. Opening a case generates its
 * cards, moves the case out of the owned list into the current slot and raises SuitCaseOpened.
 * CloseCurrentCase applies every card's reward and empties the slot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using Core.Serialization;
using DeadDrop.Models;
using DeadDrop.Static;

namespace DeadDrop
{
    /// <summary>
    /// A case counts as opened once it holds a non-empty card array. Open generates the cards only
    /// the first time it is called.
    /// </summary>
    [SerializeObject]
    public class DeadDropSuitCase : IDeadDropSuitCase
    {
        [SerializeProperty]
        private DeadDropCard[] _cards = null;
        private bool _purchased;

        public DeadDropSuitCase(bool isPurchased = false)
        {
            _purchased = isPurchased;
        }

        public bool Opened => _cards != null && _cards.Length > 0;
        public bool Purchased => _purchased;
        public DeadDropCard[] Cards
        {
            get
            {
                // Throws if read before Open has run.
                if(_cards == null)
                    throw new NullReferenceException("You must Open this case before try get Cards");                
                return _cards;
            }
        }

        internal bool Open(DeadDropCardsGenerator generator)
        {
            // A case that is already opened keeps its cards and is never regenerated.
            if(Opened)
                return true;
            
            _cards = generator.Generate();
            // Returns false if the generator produced an empty array.
            return Opened;
        }
    }

    public class DeadDropController : IDeInitializable, IDeadDropController, IController<DeadDropState, DeadDropStaticData>, IStateOwner<DeadDropState>
    {
        /// <summary>
        /// The case whose cards are shown but not yet collected. Once opened, it is no longer in
        /// _suitCases.
        /// </summary>
        private DeadDropSuitCase _openedCase = null;
        private DeadDropStaticData _staticData = null;
        private DeadDropCardsGenerator _generator;
        
        private readonly EObservableCollection<DeadDropSuitCase, IDeadDropSuitCase> _suitCases
            = new EObservableCollection<DeadDropSuitCase, IDeadDropSuitCase>();

        public DeadDropController() { }

        public event Action<IDeadDropSuitCase> SuitCaseOpened;
        public IObservableReadonlyCollection<IDeadDropSuitCase> Cases => _suitCases;
        public IDeadDropSuitCase CurrentCase => _openedCase;

        public void Init(DeadDropState state, DeadDropStaticData data)
        {
            _staticData = data;
            
            if (state != null)
            {
                if (state.OwnedCases != null)
                {
                    for (int i = 0; i < state.OwnedCases.Count; i++)
                    {
                        DeadDropSuitCase elem = state.OwnedCases[i];
                        _suitCases.Add(elem);
                    }
                }

                _openedCase = state.OpenedCase;
            }
            
            // Created after _staticData is set, because the generator reads it. A new generator is
            // built on every Init.
            _generator = new DeadDropCardsGenerator(_staticData);
        }
        
        public void DeInit()
        {
            _suitCases.Dispose();
            _openedCase = null;
            _generator = null;
        }

        public DeadDropState GetState()
        {
            return new DeadDropState()
            {
                OpenedCase = _openedCase,
                OwnedCases = new List<DeadDropSuitCase>(_suitCases)
            };
        }

        public bool OpenCase(IDeadDropSuitCase suitCase)
        {
            // A case that is not in the list gives an IndexOf of -1, which OpenCase(int) rejects.
            int index = _suitCases.AsInterfaceReadonly().IndexOf(suitCase);
            return OpenCase(index);
        }

        public bool OpenFirstCase()
        {
            return OpenCase(0);
        }

        private bool OpenCase(int index)
        {
            // Refuses while an opened case is still uncollected, so CloseCurrentCase has to run
            // before the next case can open.
            if (_openedCase != null && _openedCase.Opened)
                return false;
            
            if(_suitCases.Count == 0 || index < 0 || index >= _suitCases.Count)
                return false;
            
            DeadDropSuitCase deadDropCase = _suitCases[index];
            if (!deadDropCase.Open(_generator))
                return false;

            // Becomes the current case before it is removed from the list and before the event
            // fires, so handlers see it as CurrentCase.
            _openedCase = deadDropCase;
            _suitCases.RemoveAt(index);

            
            
            RaiseSuitCaseOpened(_openedCase);
            
            return true;
        }

        public void CloseCurrentCase()
        {
            if(_openedCase == null || !_openedCase.Opened)
                return;

            // Rewards are applied in the card order that Generate sorted.
            for (int i = 0; i < _openedCase.Cards.Length; i++)
            {
                _openedCase.Cards[i].ApplyReward();
            }
            
            _openedCase = null;
        }

        /// <summary>
        /// A count of zero or less adds nothing.
        /// </summary>
        public void AddSuitCases(int count, bool isPurchased = false)
        {
            for (int i = 0; i < count; i++)
            {
                AddSuitCase(isPurchased);
            }
        }

        public void AddSuitCase(bool isPurchased = false)
        {
            DeadDropSuitCase suitCase = new DeadDropSuitCase(isPurchased);
            _suitCases.Add(suitCase);
        }

        private void RaiseSuitCaseOpened(IDeadDropSuitCase sc)
        {
            if (SuitCaseOpened != null)
                SuitCaseOpened.Invoke(sc);
        }
    }
}
