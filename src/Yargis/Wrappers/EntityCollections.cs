#region

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

#endregion

namespace Yargis.Wrappers
{
    internal static class EntityCollections
    {
        /// <summary>
        /// Returns the first element, or default(T) when the list is empty. For reference types
        /// that is null, so callers cannot tell an empty list from a stored null. A null list
        /// throws.
        /// </summary>
        internal static T GetOne<T>(List<T> listOfT)
        {
            if (listOfT == null)
            {
                throw new ArgumentNullException();
            }
            // we are only interested in one thing -> get first one in list
            return listOfT.Count > 0 ? listOfT[0] : default(T);
        }
    }
}
