/*
 * Turns player input into game actions. Triggers maps an input change state to the name of a
 * component on the owner. Fire reads the change state of an action's first key, or else its first
 * mouse button, or else its first gamepad button. It fires the trigger bound to that state, and on
 * a Presed or Released edge it also fires the Down trigger. FireReferencer looks the named
 * component up on the owner and runs it as an effect, a weapon or an emitter; for effects it can
 * also broadcast a slot activation. NetActivate fires the Down and Presed triggers without reading
 * any input.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Yargis;
using XEL;

namespace Yargis.Components
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Input Director",
        Description = "Directs input from the player to activate game actions.")]
    public class InputDirector : EntityComponent
    {
        /// <summary>
        /// Holds one component name per input state, so setting a state a second time replaces its
        /// name. Names are resolved each time a trigger fires, not when the trigger is set.
        /// </summary>
        private Dictionary<XEL.Input.InputChange, string> _Triggers;

        public InputDirector()
            : base(CompNames.INPUT_PROCESSOR)
        {
            Triggers = new Dictionary<XEL.Input.InputChange, string>();
        }

        public Dictionary<XEL.Input.InputChange, string> Triggers
        {
            get { return _Triggers; }
            set { _Triggers = value; }
        }

        public InputDirector(InputDirector toCopy)
            : base(toCopy)
        {
            // Builds a new dictionary, so adding or removing triggers on the copy leaves the
            // original's map unchanged.
            Triggers = new Dictionary<XEL.Input.InputChange, string>(toCopy.Triggers);
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }

        /// <summary>
        /// Only one input source is read. The early returns give keys priority over mouse buttons,
        /// and mouse buttons over gamepad buttons.
        /// </summary>
        public void Fire(InputAction action)
        {
            if (action.FirstKey != null)
            {
                var newstate = XEL.Xel.Input.Keyboard
                    .GetChangeState(action.FirstKey.Key);

                FireTrigger(newstate);

                // An edge fires two triggers. For example, Presed with both Presed and Down bound
                // runs the Presed component first, then the Down component.
                if (newstate == XEL.Input.InputChange.Presed ||
                    newstate == XEL.Input.InputChange.Released)
                {
                    FireTrigger(XEL.Input.InputChange.Down);
                }
                return;
            }

            if (action.FirstMouseButton != null)
            {
                var newstate = XEL.Xel.Input.Mouse
                    .GetChangeState(action.FirstMouseButton.Button);

                FireTrigger(newstate);

                if (newstate == XEL.Input.InputChange.Presed ||
                    newstate == XEL.Input.InputChange.Released)
                {
                    FireTrigger(XEL.Input.InputChange.Down);
                }
                return;
            }

            // A gamepad needs an owner because the player index comes from the top of the owner's
            // entity tree.
            if (action.FirstGamePadButton != null && this.Owner != null)
            {
                Entity root = Owner;

                // Climbs the parent chain to the root entity. The root's owner supplies the
                // gamepad index; if it has no index, nothing fires.
                while (root.Parent != null)
                {
                    root = root.Parent;
                }

                if (root.HasOwner && root.Owner.InputPlayerIndex.HasValue)
                {
                    var playerIndex = root.Owner.InputPlayerIndex.Value;
                    var newstate = XEL.Xel.Input.GamePad[playerIndex]
                        .GetChangeState(action.FirstGamePadButton.Button);

                    FireTrigger(newstate);

                    if (newstate == XEL.Input.InputChange.Presed || 
                        newstate == XEL.Input.InputChange.Released)
                    {
                        FireTrigger(XEL.Input.InputChange.Down);
                    }
                }
            }
        }

        public void FireTrigger(XEL.Input.InputChange state)
        {
            // A state with no binding does nothing.
            if (Triggers.ContainsKey(state))
            {
                FireReferencer(Triggers[state]);
            }
        }

        /// <summary>
        /// Fires whichever entry the dictionary enumerates first; with no triggers it does nothing.
        /// </summary>
        protected void FireDefault()
        {
            if (Triggers.Count > 0)
            {
                FireReferencer(Triggers.First().Value);
            }
        }

        /// <summary>
        /// A null name or a name with no matching component does nothing. The type tests are
        /// checked in order, so a component that is an IEffectComponent takes only the effect path.
        /// Components of any other type are ignored.
        /// </summary>
        protected void FireReferencer(string referencer)
        {
            if (referencer != null)
            {
                var comp = Owner.Components.Get(referencer);
                if (comp != null)
                {
                    // activate the component
                    if (comp is IEffectComponent)
                    {
                        // if we are the top level component in an equipment slot, 
                        // we activate the component there
                        if (Owner.Parent != null)
                        {
                            // The slot broadcast is sent only when the parent is Local and its
                            // SlotManager holds this owner in a slot. The effect itself is
                            // activated locally in every case.
                            Entity topEntity = Owner.Parent;
                            if (topEntity.NetLocation == NetLocation.Local)
                            {
                                // we are owned by an entity that is on the server
                                SlotManager topManager = topEntity.GetComp<SlotManager>();
                                if (topManager != null)
                                {
                                    Slot slot = topManager.FindObject(Owner);
                                    if (slot != null)
                                    {
                                        // we are on a slot of that managed entity, tell 
                                        // everyone to activate it
                                        Network.TransmitNetworkGame.SendSlotActivate(topEntity,
                                            slot.Category, slot.Number);
                                    }
                                }
                            }
                        }

                        FireEffect(comp as IEffectComponent);
                    }
                    else if (comp is WeaponFire)
                    {
                        FireWeapon(comp as WeaponFire);
                    }
                    else if (comp is EmitterComponent)
                    {
                        FireEmitter(comp as EmitterComponent);
                    }
                }
            }
        }

        protected static void FireEffect(IEffectComponent effect)
        {
            effect.Activate();
        }

        protected static void FireWeapon(WeaponFire weapon)
        {
            weapon.FireWeapon();
        }

        protected static void FireEmitter(EmitterComponent emitter)
        {
            var emit = emitter.EmitFromParent();
            // EmitFromParent may produce nothing, in which case no object is added to the world.
            if (emit != null)
            {
                Global.Objects.Add(emit);
            }
        }

        /// <summary>
        /// Stores only the referencer's Name, which FireReferencer looks up by name later.
        /// </summary>
        public void SetTrigger(XEL.Input.InputChange triggerState, ComponentReferencer<IEntityComponent> referencer)
        {
            if (Triggers.ContainsKey(triggerState))
            {
                Triggers[triggerState] = referencer.Name;
            }
            else
            {
                Triggers.Add(triggerState, referencer.Name);
            }
        }

        /// <summary>
        /// Returns the name that was bound to the state, or null if the state had no binding.
        /// </summary>
        public string RemoveTrigger(XEL.Input.InputChange triggerState)
        {
            string removedName = null;

            if (Triggers.ContainsKey(triggerState))
            {
                removedName = Triggers[triggerState];
                Triggers.Remove(triggerState);
            }

            return removedName;
        }

        public override IEntityComponent Copy()
        {
            return new InputDirector(this);
        }

        /// <summary>
        /// Runs the Down trigger and then the Presed trigger, mirroring a press without checking
        /// any keyboard, mouse or gamepad state.
        /// </summary>
        public void NetActivate()
        {
            FireTrigger(XEL.Input.InputChange.Down);
            FireTrigger(XEL.Input.InputChange.Presed);
        }
    }
}
