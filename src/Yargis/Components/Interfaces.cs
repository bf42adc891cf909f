using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
    // Hints the AI about using an entity
    public interface IAIUsageHint : IEntityComponent
    {
        bool IsUsable(Entity ship);
        float AIUsageScore(Entity ship);
    }

    // Hints the AI about walking over an entity
    public interface IAIWalkHintComponent : IEntityComponent
    {
        bool IsWalkable(Entity walker);
        float AIWalkScore(Entity walker);
    }

    // A component that animates
    public interface IAnimationComponent : IEntityComponent
    {
        void SkipToEnd();
    }

    // An effect triggered by collisions
    public interface ICollisionEffect : IEffectComponent
    {
        EntitySelector CollideFilter { get; set; }
        void ActivateCollision(CollisionComponent collided);
        bool TargetCollidedOnly { get; set; }
    }

    // A reference to a component of an entity
    public interface IComponentReferencer
    {
        Entity Owner { get; set; }
        /// <summary>
        /// Untyped access to the referenced component; Find resolves it from Owner and HasValue
        /// tells whether that worked.
        /// </summary>
        IEntityComponent ValueI { get; set; }
        void Find();
        bool HasValue { get; }
        IComponentReferencer CopyI();
    }

    // A component that draws
    public interface IDrawableEntityComponent : IEntityComponent
    {
        bool Visible { get; set; }
        float Alpha { get; set; }
        bool DrawAsPart { get; set; }
        RenderSettings SettingsCustom { get; set; }
        RenderSettings SettingsforType { get; }
        /// <summary>
        /// Settings is presumably the effective render settings, chosen from SettingsCustom and
        /// SettingsforType.
        /// </summary>
        RenderSettings Settings { get; }
        Info3D Adjust { get; set; }
        void Draw();
        void Draw(Info3D w, Matrix v, Matrix p);
    }

    // A component with points that can be selected in the editor
    public interface IEditorSelectable : IEntityComponent
    {
        List<SelectionPoint> GetSelectionPoints();
        /// <summary>
        /// which is passed by ref so the implementation can change which point is selected.
        /// </summary>
        void SetSelectionPoint(ref int which, Vector3 @where);
    }

    // A component that applies an effect to entities
    public interface IEffectComponent : IEntityComponent, IValueComponent
    {
        void Activate();
        void Activate(Entity e);
        void Activate(List<Entity> e);
        void Apply(List<Entity> e);
        void Apply(Entity e);
        LuaRunner Effect { get; set; }
        List<Entity> GetTargets(List<Entity> objects);
        EntitySelector TargetFilter { get; set; }
    }

    // A component of an entity
    public interface IEntityComponent : ICopyable<IEntityComponent>, IDisposable, IGameSerializable
    {
        string Name { get; set; }
        bool Enabled { get; set; }
        /// <summary>
        /// Owner is left out of data contract serialization, so it must be set again after loading.
        /// </summary>
        [IgnoreDataMember]
        Entity Owner { get; set; }
        /// <summary>
        /// Binds the component to its owning entity before use.
        /// </summary>
        void Initialize(Entity owner);
        void OnInstance();
        void Update();
        void Destroy();
    }

    // An object that can create its own GUI
    public interface IGUICreateable
    {
        void CreateGUI();
    }

    // A component that intercepts values of other components
    public interface IInterceptorComp : IEntityComponent, IValueComponent
    {
        bool IsGetter { get; set; }
        bool IsSetter { get; set; }
        ComponentSelector ValueSelector { get; set; }
        /// <summary>
        /// Takes the value read from or written to the intercepted component and returns the
        /// replacement.
        /// </summary>
        object Operate(object inputValue);
        object Operate(IValueComponent interceptedComponent, object inputValue);
    }

    // A component whose full state is sent over the network
    public interface INetworkAbsoluteComponent : IEntityComponent
    {
        /// <summary>
        /// The whole state as a string, read back by SetNetAbsolute.
        /// </summary>
        string GetNetAbsolute();
        void SetNetAbsolute(string serialized);
    }

    // A component that receives changes over the network
    public interface INetworkChangableComponent : IEntityComponent
    {
        /// <summary>
        /// Applies a change string sent over the network, made by the effector entity.
        /// </summary>
        void NetChange(Entity effector, string dx);
    }
}
