// Stand-in for XNA's Model, ModelMesh, ModelMeshPart and ModelBone (Microsoft.Xna.Framework.Graphics): keeps meshes, parts and effects; drawing draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class ModelBone
    {
        internal ModelBone(string name, int index)
        {
            Name = name;
            Index = index;
            Transform = Matrix.Identity;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public ModelBone Parent { get; internal set; }
        public Matrix Transform { get; set; }
    }

    public sealed class ModelMeshPart
    {
        internal ModelMesh parent;
        Effect effect;

        internal ModelMeshPart() { }

        /// <summary>Setting the effect also updates the mesh's Effects list.</summary>
        public Effect Effect
        {
            get { return effect; }
            set
            {
                effect = value;
                if (parent != null) parent.RefreshEffects();
            }
        }

        public int PrimitiveCount { get; internal set; }
        public object Tag { get; set; }
    }

    public sealed class ModelMesh
    {
        readonly List<Effect> effects = new List<Effect>();

        internal ModelMesh(string name, ModelBone parentBone, IList<ModelMeshPart> parts)
        {
            Name = name;
            ParentBone = parentBone;
            MeshParts = new ReadOnlyCollection<ModelMeshPart>(parts);
            Effects = new ReadOnlyCollection<Effect>(effects);
            foreach (ModelMeshPart part in parts) part.parent = this;
            RefreshEffects();
        }

        internal void RefreshEffects()
        {
            effects.Clear();
            foreach (ModelMeshPart part in MeshParts)
                if (part.Effect != null && !effects.Contains(part.Effect)) effects.Add(part.Effect);
        }

        public string Name { get; private set; }
        public ModelBone ParentBone { get; private set; }
        public BoundingSphere BoundingSphere { get; set; }
        public ReadOnlyCollection<ModelMeshPart> MeshParts { get; private set; }
        public ReadOnlyCollection<Effect> Effects { get; private set; }
        public object Tag { get; set; }

        /// <summary>Applies each part's effect once; draws nothing.</summary>
        public void Draw()
        {
            foreach (ModelMeshPart part in MeshParts)
                if (part.Effect != null)
                    foreach (EffectPass pass in part.Effect.CurrentTechnique.Passes) pass.Apply();
        }
    }

    /// <summary>A model: bones (at least the root) and meshes. Loaded placeholders have no meshes.</summary>
    public sealed class Model
    {
        internal Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            Bones = new ReadOnlyCollection<ModelBone>(bones);
            Meshes = new ReadOnlyCollection<ModelMesh>(meshes);
            Root = bones.Count > 0 ? bones[0] : null;
        }

        internal Model() : this(new[] { new ModelBone("Root", 0) }, new ModelMesh[0]) { }

        public ReadOnlyCollection<ModelBone> Bones { get; private set; }
        public ReadOnlyCollection<ModelMesh> Meshes { get; private set; }
        public ModelBone Root { get; private set; }
        public object Tag { get; set; }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            if (destinationBoneTransforms == null) throw new ArgumentNullException("destinationBoneTransforms");
            if (destinationBoneTransforms.Length < Bones.Count) throw new ArgumentOutOfRangeException("destinationBoneTransforms");
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone bone = Bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }

        /// <summary>Sets World/View/Projection on each mesh's matrix effects and draws the mesh (nothing).</summary>
        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            Matrix[] transforms = new Matrix[Bones.Count];
            CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    IEffectMatrices matrices = effect as IEffectMatrices;
                    if (matrices == null) throw new InvalidOperationException("Model.Draw needs effects that implement IEffectMatrices.");
                    matrices.World = (mesh.ParentBone == null ? Matrix.Identity : transforms[mesh.ParentBone.Index]) * world;
                    matrices.View = view;
                    matrices.Projection = projection;
                }
                mesh.Draw();
            }
        }
    }
}
