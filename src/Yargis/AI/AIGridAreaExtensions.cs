#region File Description
////////////////////////////////////////////////////////////////// Description ////////////////////////////////////////////////////////////////////////
//  Extensions of MatrixGridArea class so that they "know" stuff for the AI.
//  
////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
#endregion

#region Using Directives
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using XEL;

using PlazSharp;

using Yargis.Components;

#endregion

namespace Yargis.AI
{
    /// <summary>
    /// Scores and filters grid areas for AI movement. It asks every occupant's owner for
    /// IAIWalkHintComponent components and combines their answers with a size term and a gravity
    /// term.
    /// </summary>
    public static class AIGridAreaExtensions
    {
        /// <summary>
        /// This is the squared length of (100, 100), which is 20000. Dividing an area's squared
        /// size by it gives 1 for a 100 by 100 area and 4 for a 200 by 200 area.
        /// </summary>
        public static readonly float AI_LENGTH_SCORE = new Vector2( 100.0f).LengthSquared();

        /// <summary>
        /// Adds up each mass component's applied gravity score at the area's location; an empty
        /// list gives 0.
        /// </summary>
        public static float CalculateGravityScore( this GridArea area, List< MassComponent> gravityObjs)
        {
            float retV = 0;

            for( int i = 0; i < gravityObjs.Count; ++i)
            {
                retV += gravityObjs[i].CalculateAppliedGravityScore( area.Location);
            }

            return retV;
        }


        /// <summary>
        /// Returns false as soon as any walk hint on any occupant's owner rejects the walker. An
        /// owner with several hint components is checked against each of them, and an area with no
        /// occupants or no hints is walkable.
        /// </summary>
        public static bool IsWalkable( this GridArea area, Entity walker)
        {
            for( int i = 0; i < area.Occupants.Count; ++i)
            {
                for( int j = 0; j < area.Occupants[i].Owner.Components.Count; ++j)
                {
                    Yargis.Components.IAIWalkHintComponent walkHint
                        = area.Occupants[i].Owner.Components[j] as Yargis.Components.IAIWalkHintComponent;
                    if( walkHint != null)
                    {
                        if( !walkHint.IsWalkable( walker))
                        {
                            return false;
                        }
                    }
                }
            }

            //no hits, yay
            return true;
        }

        /// <summary>
        /// The score is the size term plus every hint's AIWalkScore plus gravity from the session
        /// physics' gravity-producing objects. Hints are counted even when they would mark the area
        /// unwalkable.
        /// </summary>
        public static float GetAIScore( this GridArea area, Entity walker)
        {
            float retV = 0.0f;

            //add some size base term...
            retV += area.Size.ToVector2().LengthSquared() / AI_LENGTH_SCORE;

            for( int i = 0; i < area.Occupants.Count; ++i)
            {
                for( int j = 0; j < area.Occupants[i].Owner.Components.Count; ++j)
                {
                    IAIWalkHintComponent walkHint
                        = area.Occupants[i].Owner.Components[j] as IAIWalkHintComponent;
                    if( walkHint!= null)
                    {
                        retV += walkHint.AIWalkScore( walker);
                    }
                }
            }

            //add in gravity
            retV += area.CalculateGravityScore( Global.Session.Physics.GravityProducingObjs);

            return retV;
        }

        /// <summary>
        /// Does the work of GetAIScore and IsWalkable in one pass. On the first rejecting hint it
        /// returns false with a partial score: the size term plus the hints scanned so far,
        /// including the rejecting one, but no gravity term.
        /// </summary>
        public static bool GetAIScoreAndWalkability( this GridArea area, Entity walker, out float score)
        {
            float retV = 0.0f;

            //add some size base term...
            retV += area.Size.ToVector2().LengthSquared() / AI_LENGTH_SCORE;

            for( int i = 0; i < area.Occupants.Count; ++i)
            {
                for( int j = 0; j < area.Occupants[i].Owner.Components.Count; ++j)
                {
                    IAIWalkHintComponent walkHint
                        = area.Occupants[i].Owner.Components[j] as IAIWalkHintComponent;
                    if( walkHint != null)
                    {
                        retV += walkHint.AIWalkScore( walker);
                        if (!walkHint.IsWalkable(walker))
                        {
                            score = retV;
                            return false;
                        }
                    }
                }
            }


            //add gravity
            retV += area.CalculateGravityScore( Global.Session.Physics.GravityProducingObjs);

            score = retV;
            return true;
        }


        //slightly inefficient, cuz look it up twice. whatever.
        public static GridArea GetClosestWalkable(this GridMap grid, Entity walker, Vector3 source)
        {
            // The as-cast gives null both when no area is found and when the result is not a
            // GridArea; either case falls back to the nearest area.
            GridArea answer = grid.GetFromLocation(source) as GridArea;

            if (answer == null)
            {
                answer = grid.GetClosestFromLocation( source);
            }

            //this if statement added so if you don't specify a walker, it'll still work. =)
            if ( (walker != null) && (!answer.IsWalkable(walker)))
            {
                GridArea alternative = null;
                // Holds a squared distance, so comparisons avoid square roots. It is only
                // meaningful once alternative is set.
                float bestScore = float.MaxValue;

                //search the areas the walker's colliders are registered in for the closest walkable one
                for (int i = 0; i < walker.Components.Count; ++i )
                {
                    CollisionComponent collider = walker.Components[i] as CollisionComponent;

                    if (collider != null)
                    {
                        // Only areas the walker's collision components are already registered in
                        // are searched, so the fallback is chosen from those cells even if another
                        // walkable cell lies nearer the source.
                        foreach (IGridArea cur in collider.RegisteredAreas)
                        {
                            GridArea area = cur as GridArea;

                            if (area != null && area.IsWalkable(walker))
                            {
                                if (alternative == null)
                                {
                                    alternative = area;
                                    bestScore = Vector3.DistanceSquared(area.Location, source);
                                }
                                else
                                {
                                    float score = Vector3.DistanceSquared(area.Location, source);
                                    // Strict less-than keeps the first area found when distances
                                    // tie.
                                    if (score < bestScore)
                                    {
                                        alternative = area;
                                        bestScore = score;
                                    }
                                }
                            }
                        }
                    }
                }

                //stop if we found at least one valid cell
                if (alternative != null)
                {
                    return alternative;
                }
            }

            // Reached when the walker is null or no registered area is walkable, so the returned
            // area can itself be unwalkable.
            return answer;
        }
    }
}
