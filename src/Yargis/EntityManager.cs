/*
 * An EntityList with only constructors; the second fills it from a given sequence.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Yargis.Components;

namespace Yargis
{
    public class EntityManager : EntityList
    {
        public EntityManager() { }

        public EntityManager(IEnumerable<Entity> list) : base(list) { }
    }
}
