using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using PlazSharp.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using YargisFeedback;
using XEL.Input;

namespace Yargis
{
	//note, unsubscribe adding entities on auto move, because someone
	//could just directly add the entity and re-add it (it would then be owned
	//by multiple lists)

	public class EntityList : List<Entity>
	{
		/* ***************************************************************
		 * 
		 * Constructors 
		 */
		public EntityList()
		{
		}

		/// <summary>
		/// Shallow copy: the new list holds the same entity references.
		/// </summary>
		public EntityList(EntityList listToCopyFrom)
		{
			AddRange(listToCopyFrom);
		}

		/* ***************************************************************
		 * 
		 * Editor Helpers 
		 */
		public EntityList CreateInstances()
		{
			EntityList l = new EntityList();

			for (int index = 0; index < Count; index++)
			{
				l.Add(this[index].CreateInstance());
			}

			return l;
		}

		//for undo/redo in editor (when we don't actually want a new id)
		public EntityList CreateInstancesPreserveID()
		{
			EntityList l = new EntityList();

			for (int index = 0; index < Count; index++)
			{
				l.Add(this[index].CreateInstancePreserveID());
			}

			return l;
		}

		public EntityList CreateInstancesEditorCopy()
		{
			// The copy starts with the same references; each one is then swapped for a
			// preserved-ID instance that takes only the chosen world fields of the original.
			EntityList newList = new EntityList(this);

			for (int index = 0; index < Count; index++)
			{
				Entity current = this[index];
				Entity parent = null;
				if (current.Parent != null)
				{
					parent = current.Parent;
				}

				WorldComponent worldc = current.GetComp<WorldComponent>();
				newList.Remove(current);

				Entity newEntity = current.CreateInstancePreserveID();

				if (worldc != null)
				{
					CopyToComponents.CopyWorld(worldc.World, false, false, false, true, true, RelationshipType.Self, newEntity.GetComp<WorldComponent>());
				}

				newList.Add(newEntity);

				if (parent != null)
				{
					// The new entity takes the original's slot in the parent's ObjectListComponent
					// list, keeping part order. This assumes the parent has that component.
					int index2 = parent.GetComp<ObjectListComponent>().Objects.IndexOf(current);
					parent.GetComp<ObjectListComponent>().Objects.Remove(current);
					newEntity.Parent = parent;
					parent.GetComp<ObjectListComponent>().Objects.Insert(index2, newEntity);
				}
			}

			return newList;
		}

		public List<SelectionPoint> GetSelectionPoints()
		{
			List<SelectionPoint> s = new List<SelectionPoint>();

			for (int i = 0; i < Count; i++)
			{
				Entity thisEntiyu = this[i];
				if (thisEntiyu != null)
				{
					for (int c = 0; c < thisEntiyu.Components.Count; c++)
					{
						IEditorSelectable select = thisEntiyu.Components[c] as IEditorSelectable;

						if (select != null)
						{
							s.AddRange(select.GetSelectionPoints());
						}
					}
				}
			}

			return s;
		}

		/* ***************************************************************
		 * 
		 * Update/Draw
		 *
		 * These methods call draw on all the elements in the list.
		 *
		 * Parts are not drawn here, but are drawn in specific component
		 * draw routines. Additionally, optimization is done at a higher
		 * level by other parts of the drawing engine (by ultimately checking
		 * for culling), which include keeping separate lists of entities, so
		 * parts are never an issue there.
		 * 
		 */
		public void Update()
		{
			//foreach is just slow
			for (int index = 0; index < Count; index++)
			{
				this[index].Update();
			}
		}

		/* ***************************************************************
		 *
		 * Retrieval
		 * 
		 */
		public PlayerShip GetFirstPlayerShip()
		{
			// The result comes from the camera controls, not from this list's contents; exactly
			// one control is required, else null.
			List<CameraControl> controls = YargisMain.SelectedLocation3d.GetList<CameraControl>();

			if (controls.Count == 1)
			{
				Ship shipper = controls[0].Owner as Ship;

				if (shipper != null)
				{
					PlayerShip ship = shipper as PlayerShip;

					if (ship != null)
					{
						return ship;
					}
				}
			}

			return null;
		}

		public EntityList GetEntitiesWithComponent<T>() where T : class, IEntityComponent
		{
			EntityList found = new EntityList();

			for (int index = 0; index < Count; index++)
			{
				Entity current = this[index];
				T comp = current.Components.Get<T>();

				if (comp != null)
				{
					found.Add(current);
				}

				// The search is recursive, so parts are searched after their container and appear
				// after it in the result.
				found.AddRange(current.Objects.GetEntitiesWithComponent<T>());
			}

			return found;
		}

		//catch both, also returning the first object
		//this version is more suited for rendering
		//as it returns both the component and its container
		//together - necessary when rendering, less necessary elsewhere
		public void GetObjectsWithComponent<T>(List<EntityListAndFirst<T>> pairs) where T : class, IEntityComponent
		{
			// Results are appended to the caller's list, so the caller can reuse one list across
			// calls; nothing here clears it.
			for (int index = 0; index < Count; index++)
			{
				Entity current = this[index];
				T comp = current.Components.Get<T>();

				if (comp != null)
				{
					EntityListAndFirst<T> m = new EntityListAndFirst<T>();
					m.Component = comp;
					m.List = new EntityList();
					m.List.Add(current);
					pairs.Add(m);
				}

				current.Objects.GetObjectsWithComponent<T>(pairs);
			}
		}

		//note, check first comps agreement/world comp before going into this method/on the first iteration if you need to
		public new EntityList FindAll(Predicate<Entity> test)
		{
			EntityList found = new EntityList();

			for (int index = 0; index < Count; index++)
			{
				Entity current = this[index];
				bool result = test(current);

				if (result == true)
				{
					found.Add(current);
				}

				found.AddRange(current.Objects.FindAll(test));
			}

			return found;
		}

		/* ***************************************************************
		 * 
		 * Removal 
		 */
		public void Destroy()
		{
			//foreach does a whole lot of enumerating
			for (int index = Count - 1; index > -1; index--)
			{
				this[index].Destroy();
			}
		}
	}//end class
}//end namespace
