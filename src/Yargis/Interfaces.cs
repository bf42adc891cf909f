/*
 * Contracts and delegates for objects across the game: copying, running averages, serialization
 * hooks, collision grid areas, input conditions, and the hooks that mods and session mods receive.
 * Entity components take on ICopyable and IGameSerializable through IEntityComponent.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NLua;
using NLua.Exceptions;
using XEL.Input;
using Yargis.Components;

namespace Yargis
{
    // An object that can copy itself
    public interface ICopyable<T>
    {
        /// <summary>
        /// IEntityComponent uses this with T as IEntityComponent, so each component can produce
        /// another component instance.
        /// </summary>
        T Copy();
    }

    // A running average of values
    public interface ICumulativeAverage
    {
        /// <summary>
        /// UpdateCount and Sum are read-only while Size can be set, so only the averaging window's
        /// size is configurable from outside.
        /// </summary>
        long UpdateCount { get; }
        long Size { get; set; }
        float Sum { get; }
        float Mean { get; }
        void Add(float newValue);
    }

    // Hooks called around game serialization
    public interface IGameSerializable
    {
        void OnSerialize();
        void OnDeserialize();
    }

    // An area of the collision grid
    public interface IGridArea
    {
        Vector3 Location { get; }
        Vector3 Size { get; }
        BoundingBox Box { get; }
        List<CollisionComponent> Occupants { get; }
        GridMap Map { get; set; }
        /// <summary>
        /// Registration can be undone either by the entity or by its collision component, so a
        /// caller that holds only the entity can still remove it.
        /// </summary>
        bool Intersects(CollisionComponent volume);
        void Register(CollisionComponent newOccupant);
        void Deregister(Entity oldOccupant);
        void Deregister(CollisionComponent oldOccupant);
    }

    // A condition on the input state
    public interface IInputCondition
    {
        /// <summary>
        /// The index is nullable, so a condition can be asked to match input without naming a
        /// specific player.
        /// </summary>
        bool Matches(InputManager input, PlayerIndex? index, InputChange triggerState);
    }

    // A mod that hooks into a game session
    public interface ISessionMod
    {
        string Name { get; }
        string Description { get; }
        void SessionStart();
        void SessionStartRound();
        void SessionEnd();
        void SessionEndRound();
        void SessionKill(Entity killer, Entity killed);
        /// <summary>
        /// Unlike the other session hooks, this one and SessionTimeLimitExpired return a bool back
        /// to the session.
        /// </summary>
        bool SessionDeath(Entity dead);
        void SessionPlayerSpawn(Player player, Entity ship);
        void SessionChatMessageReceived(Yargis.GUI.ReceivedChatMessage chat);
        bool SessionTimeLimitExpired();
        void SessionUpdate();
        void SessionDraw();
        bool SessionCanConfigure { get; }
        void SessionConfigure();
    }

    // A mod loaded into the game
    public interface IYargisMod
    {
        string Name { get; }
        void Load();
        void LoadLua(Lua lua);
        void Update();
        void Draw();
        IEnumerable<string> GetModelList();
    }

    public delegate void LuaErrorHandler(object sender, LuaScriptException exception);

    public delegate void OnSessionEnd();

    public delegate void TimeFunction(TimedEvent evt);
}
