/*
 * Emitter options that hold a list of child options. Destroying them first removes their own
 * emitter and then destroys every child in list order.
 */
namespace DPSF
{
    using System.Collections.Generic;

    public class EmitterOptionsChildrenTemplate : EmitterOptionsTemplate, IEmitterOptions, IEmitterOptionsChildren
    {
        protected List<IEmitterOptions> _children = new List<IEmitterOptions>();

        public EmitterOptionsChildrenTemplate()
            : base()
        {

        }

        /// <summary>
        /// Children are not copied; the copy starts with an empty list.
        /// </summary>
        public EmitterOptionsChildrenTemplate(EmitterOptionsChildrenTemplate toCopy)
            : base(toCopy)
        {
        }

        /// <summary>
        /// List of children. Child emitters are killed when this one is.
        /// </summary>
        public List<IEmitterOptions> Children
        {
            get { return _children; }
        }

        public override void Destroy()
        {
            base.Destroy();
            DestroyChildren();
        }

        public virtual void DestroyChildren()
        {
            for (int i = 0; i < Children.Count; i++)
                Children[i].Destroy();
        }

        public override IEmitterOptions Copy()
        {
            return new EmitterOptionsChildrenTemplate(this);
        }
    }

}
