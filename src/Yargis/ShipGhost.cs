/*
 * Turns a ship into a ghost: collisions are switched off, every filled action slot is emptied, the
 * mass, HUD and death components are removed, and each drawable component's alpha is halved.
 * Calling it again halves the alpha again.
 */
namespace Yargis
{
    using Yargis.Components;

    internal static class ShipGhost
    {
        public static void MakeGhost( Ship ship )
        {
            ship.Collision.PerformCollisions = false;

            foreach ( Slot slot in ship.Slots.Action )
            {
                if ( slot.IsFilled )
                    slot.Empty();
            }

            ship.Components.Remove( ship.GetComp<MassComponent>() );
            ship.Components.Remove( ship.GetComp<HUDComponent>() );
            ship.Components.Remove( ship.GetComp<DeathComponent>() );

            foreach ( IEntityComponent component in ship.Components.GetAll<IDrawableEntityComponent>() )
                ( component as IDrawableEntityComponent ).Alpha *= 0.5f;
        }
    }
}
