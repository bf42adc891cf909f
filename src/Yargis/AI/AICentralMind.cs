using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using XEL;

using CoreClasses;

using Yargis.Components;

namespace Yargis.AI
{
    /// <summary>
    /// Shared AI hub. It runs submitted time-sliced work a little each frame and picks targets by
    /// weighted random choice.
    /// </summary>
    public class AICentralMind
    {
        /// <summary>
        /// The two lists are parallel: the algorithm at index i pairs with the callback at index i.
        /// Every add or remove must touch both lists at the same index.
        /// </summary>
        protected List< ITimeSlicedAlgorithm> algorithms;
        protected List< TimeSlicedAlgorithmCallback> algorithmCallbacks;

        protected List< AITargetComponent > targets;


        public AICentralMind()
        {
            algorithms = new List <ITimeSlicedAlgorithm>();
            algorithmCallbacks = new List< TimeSlicedAlgorithmCallback>();
            targets = new List< AITargetComponent >();
        }

        public void SubmitWork( ITimeSlicedAlgorithm toProcess, TimeSlicedAlgorithmCallback callback)
        {
            this.algorithms.Add( toProcess);
            this.algorithmCallbacks.Add( callback);
        }

        /// <summary>
        /// Returns false when the algorithm was never submitted or has already finished. Only the
        /// first matching entry is removed.
        /// </summary>
        public bool CancelWork( ITimeSlicedAlgorithm toRemove)
        {
            int i = algorithms.IndexOf( toRemove);

            if( i != -1)
            {
                algorithms.RemoveAt( i);
                algorithmCallbacks.RemoveAt( i);

                return true;
            }

            return false;
        }

        public void RegisterTarget( AITargetComponent target)
        {
            targets.Add( target);
        }

        public void DeregisterTarget( AITargetComponent target)
        {
            targets.Remove( target);
        }

        public Object GetTarget( Entity aiShip, float wanderScore, float buddyScore, float enemyScore)
        {
            float maxScore = 0;

            int i;

            // One flag per target, followed by one per session object, at an offset of
            // targets.Count. Each flag marks an entry that does not count toward maxScore.
            bool[] targetsCantEngage = new bool[ targets.Count + Global.Session.Objects.Count];

            // targetsCantEngage = targets and objects that the entity cannot target and that don't count towards the target score
            // maxScore = sum of the scores of every target and ship that can be engaged
            // buddyScore = target score of an allied ship
            // enemyScore = target score of a non-allied ship
            for( i = 0; i < targets.Count; i++)
            {
                if( targets[i].CanEntityTarget(aiShip))
                {
                    maxScore += targets[i].TargetScore;
                }
                else
                {
                    targetsCantEngage[i] = true;
                }
            }

            int j;
            // Start index of the object flags inside targetsCantEngage, which equals
            // targets.Count.
            int objectFlagsStart = targets.Count;
            for( j = 0; j < Global.Session.Objects.Count; j++)
            {
                Entity obj = Global.Session.Objects[j];

                // Counts ships other than the caller. It skips allied turrets and ships owned by
                // observers.
                if( obj.Category == CategoryEnum.ship && !(obj.type == typeEnum.turret && obj.Team == aiShip.Team)  //exclude allied turret ships
                    && (obj.Owner==null || obj.Owner.PlayerType!=PlayerType.Observer)
                    && obj != aiShip)
                {
                    maxScore += (obj.Team == aiShip.Team) ? buddyScore : enemyScore;
                }
                else
                {
                    targetsCantEngage[objectFlagsStart + j] = true;
                }
            }

            //get your random value from 0 to maxscore
            //wander score is to allow the character to wander and not get stuck picking a single target over and over
            float randV = Rand.Float(maxScore + wanderScore);

            //now loop through each target and treat each one like a bin, subtracting the available score from your random value until it comes out negative
            //at that point, return that target
            int k;
            for( k = 0; k < targets.Count; k++)
            {
                if( targetsCantEngage[k])
                {
                    continue;
                }
                
                randV -= targets[k].TargetScore;

                // Using <= means a draw of exactly zero picks the first eligible bin.
                if( randV <= 0)
                {
                    return targets[k];
                }
            }

            int l;
            for( l = 0; l < Global.Session.Objects.Count; l++)
            {
                if( targetsCantEngage[objectFlagsStart + l])
                {
                    continue;
                }

                Entity obj = Global.Session.Objects[l];

                randV -= (obj.Team == aiShip.Team) ? buddyScore : enemyScore;

                if( randV <= 0)
                {
                    return obj;
                }
            }

            //we got here, so nobody was chosen, so just wander
            if( Global.Session != null && Global.Session.Level != null)
            {
                // Returns a point, not an entity, so callers must handle three result types: an
                // AITargetComponent, an Entity, or whatever RandomLocation gives back.
                return Global.Session.Level.Borders.RandomLocation();
            }

            return null;
        }

        /// <summary>
        /// Each algorithm gets one slice of Global.Settings.AIAlgorithmIterations per call.
        /// Finished work is removed before its callback runs, so the callback sees isComplete true
        /// and may submit new work safely.
        /// </summary>
        public void Update()
        {
            for( int i = 0; i < algorithms.Count; ++i)
            {
                Global.Perf.monitors[ "AI Calc"].Start(); //added for monitoring AI calcs

                ITimeSlicedAlgorithm alg = algorithms[i];
                TimeSlicedAlgorithmCallback cback = algorithmCallbacks[i];

                object result = alg.Iterate( Global.Settings.AIAlgorithmIterations);

                bool isComplete = alg.IsComplete;

                if( isComplete)
                {
                    algorithms.RemoveAt( i);
                    algorithmCallbacks.RemoveAt( i);
                    // Steps back so the entry that shifted into slot i is not skipped.
                    --i;
                }

                cback( alg, new TimeSlicedAlgorithmEventArgs (isComplete, result));

                Global.Perf.monitors[ "AI Calc"].Stop(); //added for monitoring AI calcs
            }
        }
    }
}
