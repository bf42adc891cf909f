// Stand-in for XNA's Effect, BasicEffect, EffectParameter, EffectTechnique, EffectPass, DirectionalLight and the IEffect* interfaces (Microsoft.Xna.Framework.Graphics): keeps parameter values, runs no shader.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IEffectMatrices
    {
        Matrix World { get; set; }
        Matrix View { get; set; }
        Matrix Projection { get; set; }
    }

    public interface IEffectLights
    {
        Vector3 AmbientLightColor { get; set; }
        DirectionalLight DirectionalLight0 { get; }
        DirectionalLight DirectionalLight1 { get; }
        DirectionalLight DirectionalLight2 { get; }
        bool LightingEnabled { get; set; }
        void EnableDefaultLighting();
    }

    public interface IEffectFog
    {
        Vector3 FogColor { get; set; }
        bool FogEnabled { get; set; }
        float FogStart { get; set; }
        float FogEnd { get; set; }
    }

    /// <summary>
    /// A named value slot. The last value set of each type is kept and read back by the GetValue
    /// methods (a value never set reads as zero): without the shader, a parameter has no fixed type.
    /// The last array set is also reachable one element at a time through Elements (before any
    /// array is set, Elements holds the one value).
    /// </summary>
    public sealed class EffectParameter
    {
        readonly Dictionary<Type, object> values = new Dictionary<Type, object>();
        Array array;

        internal EffectParameter(string name) { Name = name; }

        internal EffectParameter(EffectParameter source)
        {
            Name = source.Name;
            foreach (KeyValuePair<Type, object> pair in source.values) values[pair.Key] = pair.Value;
            array = source.array;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The elements of the last array set. Before any array is set, the shader would give the
        /// length; without it the parameter counts as one element holding its single value.
        /// </summary>
        public EffectParameterCollection Elements
        {
            get
            {
                EffectParameterCollection elements = new EffectParameterCollection();
                if (array == null)
                {
                    elements.Add(new EffectParameter(this) { Name = Name + "[0]" });
                    return elements;
                }
                for (int i = 0; i < array.Length; i++)
                {
                    EffectParameter element = new EffectParameter(Name + "[" + i + "]");
                    element.values[array.GetType().GetElementType()] = array.GetValue(i);
                    elements.Add(element);
                }
                return elements;
            }
        }

        void Set<T>(T value) { values[typeof(T)] = value; }

        void SetArray<T>(T[] value)
        {
            array = value == null ? null : (T[])value.Clone();
            values[typeof(T[])] = array;
        }

        /// <summary>
        /// Each type keeps its own slot, so setting a float and then reading a Matrix gives the
        /// zero matrix, not the InvalidCastException that XNA throws when the type does not match
        /// the parameter.
        /// </summary>
        T Get<T>()
        {
            object value;
            return values.TryGetValue(typeof(T), out value) ? (T)value : default(T);
        }

        public void SetValue(bool value) { Set(value); }
        public void SetValue(int value) { Set(value); }
        public void SetValue(float value) { Set(value); }
        public void SetValue(float[] value) { SetArray(value); }
        public void SetValue(Vector2 value) { Set(value); }
        public void SetValue(Vector2[] value) { SetArray(value); }
        public void SetValue(Vector3 value) { Set(value); }
        public void SetValue(Vector4 value) { Set(value); }
        public void SetValue(Matrix value) { Set(value); }
        public void SetValue(Texture value) { Set(value); }

        public float GetValueSingle() { return Get<float>(); }
        public Vector3 GetValueVector3() { return Get<Vector3>(); }
        public Matrix GetValueMatrix() { return Get<Matrix>(); }
        public Texture2D GetValueTexture2D() { return Get<Texture>() as Texture2D; }
    }

    /// <summary>Parameters by name; a name asked for the first time gets a new, empty parameter.</summary>
    public sealed class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        readonly List<EffectParameter> parameters = new List<EffectParameter>();

        internal EffectParameterCollection() { }

        internal EffectParameterCollection(EffectParameterCollection source)
        {
            foreach (EffectParameter p in source.parameters) parameters.Add(new EffectParameter(p));
        }

        internal void Add(EffectParameter parameter) { parameters.Add(parameter); }

        public int Count { get { return parameters.Count; } }

        public EffectParameter this[int index] { get { return parameters[index]; } }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter p = parameters.Find(x => x.Name == name);
                // An unknown name adds and returns an empty parameter, so a misspelt name goes
                // unnoticed; XNA returns null for a name the effect does not declare.
                if (p == null)
                {
                    p = new EffectParameter(name);
                    parameters.Add(p);
                }
                return p;
            }
        }

        public IEnumerator<EffectParameter> GetEnumerator() { return parameters.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return parameters.GetEnumerator(); }
    }

    public sealed class EffectPass
    {
        readonly Effect effect;

        internal EffectPass(Effect effect, string name)
        {
            this.effect = effect;
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>Lets the effect push its values (OnApply); draws nothing.</summary>
        public void Apply() { effect.ApplyPass(); }
    }

    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        readonly List<EffectPass> passes = new List<EffectPass>();

        /// <summary>
        /// Every technique has exactly this one pass, whatever the effect code; in XNA the passes
        /// come from the compiled effect.
        /// </summary>
        internal EffectPassCollection(Effect effect) { passes.Add(new EffectPass(effect, "P0")); }

        public int Count { get { return passes.Count; } }
        public EffectPass this[int index] { get { return passes[index]; } }

        public IEnumerator<EffectPass> GetEnumerator() { return passes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return passes.GetEnumerator(); }
    }

    public sealed class EffectTechnique
    {
        internal EffectTechnique(Effect effect, string name)
        {
            Name = name;
            Passes = new EffectPassCollection(effect);
        }

        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    /// <summary>Techniques by name; a name asked for the first time gets a new one-pass technique.</summary>
    public sealed class EffectTechniqueCollection : IEnumerable<EffectTechnique>
    {
        readonly Effect effect;
        readonly List<EffectTechnique> techniques = new List<EffectTechnique>();

        internal EffectTechniqueCollection(Effect effect)
        {
            this.effect = effect;
            techniques.Add(new EffectTechnique(effect, "Default"));
        }

        public EffectTechnique this[int index] { get { return techniques[index]; } }

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique t = techniques.Find(x => x.Name == name);
                // As with parameters, an unknown name makes a new technique here, while XNA
                // returns null.
                if (t == null)
                {
                    t = new EffectTechnique(effect, name);
                    techniques.Add(t);
                }
                return t;
            }
        }

        public IEnumerator<EffectTechnique> GetEnumerator() { return techniques.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return techniques.GetEnumerator(); }
    }

    /// <summary>An effect whose byte code is kept but not run.</summary>
    public class Effect : GraphicsResource
    {
        byte[] effectCode;

        public Effect(GraphicsDevice graphicsDevice, byte[] effectCode)
        {
            if (effectCode == null) throw new ArgumentNullException("effectCode");
            GraphicsDevice = graphicsDevice;
            // The code is stored without being parsed, so any bytes are accepted, even an empty
            // array. Parameters and techniques start from the defaults below, not from the code;
            // XNA builds them from the code and rejects code it cannot read.
            this.effectCode = effectCode;
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection(this);
            CurrentTechnique = Techniques[0];
        }

        protected Effect(Effect cloneSource)
        {
            if (cloneSource == null) throw new ArgumentNullException("cloneSource");
            GraphicsDevice = cloneSource.GraphicsDevice;
            Name = cloneSource.Name;
            effectCode = cloneSource.effectCode;
            Parameters = new EffectParameterCollection(cloneSource.Parameters);
            Techniques = new EffectTechniqueCollection(this);
            CurrentTechnique = Techniques[cloneSource.CurrentTechnique == null ? "Default" : cloneSource.CurrentTechnique.Name];
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public virtual Effect Clone() { return new Effect(this); }

        protected internal virtual void OnApply() { }

        internal void ApplyPass()
        {
            if (IsDisposed) throw new ObjectDisposedException(GetType().Name);
            OnApply();
        }
    }

    /// <summary>One light of an effect; its values are kept here and copied to the given parameters when set.</summary>
    public sealed class DirectionalLight
    {
        readonly EffectParameter directionParameter;
        readonly EffectParameter diffuseColorParameter;
        readonly EffectParameter specularColorParameter;
        Vector3 direction;
        Vector3 diffuseColor;
        Vector3 specularColor;
        bool enabled;

        public DirectionalLight(EffectParameter directionParameter, EffectParameter diffuseColorParameter, EffectParameter specularColorParameter, DirectionalLight cloneSource)
        {
            this.directionParameter = directionParameter;
            this.diffuseColorParameter = diffuseColorParameter;
            this.specularColorParameter = specularColorParameter;
            if (cloneSource != null)
            {
                direction = cloneSource.direction;
                diffuseColor = cloneSource.diffuseColor;
                specularColor = cloneSource.specularColor;
                enabled = cloneSource.enabled;
            }
            else
            {
                direction = Vector3.Down;
                diffuseColor = Vector3.One;
                specularColor = Vector3.Zero;
            }
            Push();
        }

        public Vector3 Direction
        {
            get { return direction; }
            set { direction = value; Push(); }
        }

        public Vector3 DiffuseColor
        {
            get { return diffuseColor; }
            set { diffuseColor = value; Push(); }
        }

        public Vector3 SpecularColor
        {
            get { return specularColor; }
            set { specularColor = value; Push(); }
        }

        /// <summary>A disabled light puts black into its colour parameters.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; Push(); }
        }

        void Push()
        {
            if (directionParameter != null) directionParameter.SetValue(direction);
            if (diffuseColorParameter != null) diffuseColorParameter.SetValue(enabled ? diffuseColor : Vector3.Zero);
            if (specularColorParameter != null) specularColorParameter.SetValue(enabled ? specularColor : Vector3.Zero);
        }
    }

    /// <summary>The built-in effect: keeps its matrices, material, lights, fog and texture.</summary>
    public class BasicEffect : Effect, IEffectMatrices, IEffectLights, IEffectFog
    {
        public BasicEffect(GraphicsDevice device)
            : base(device, new byte[0])
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
            SpecularColor = Vector3.One;
            SpecularPower = 16f;
            Alpha = 1f;
            FogEnd = 1f;
            // The lights get no parameters, so their Push writes nothing and their values live
            // only on the light objects; XNA's BasicEffect ties each light to its shader
            // parameters.
            DirectionalLight0 = new DirectionalLight(null, null, null, null) { Enabled = true };
            DirectionalLight1 = new DirectionalLight(null, null, null, null);
            DirectionalLight2 = new DirectionalLight(null, null, null, null);
        }

        protected BasicEffect(BasicEffect cloneSource)
            : base(cloneSource)
        {
            World = cloneSource.World;
            View = cloneSource.View;
            Projection = cloneSource.Projection;
            DiffuseColor = cloneSource.DiffuseColor;
            EmissiveColor = cloneSource.EmissiveColor;
            SpecularColor = cloneSource.SpecularColor;
            SpecularPower = cloneSource.SpecularPower;
            Alpha = cloneSource.Alpha;
            AmbientLightColor = cloneSource.AmbientLightColor;
            LightingEnabled = cloneSource.LightingEnabled;
            PreferPerPixelLighting = cloneSource.PreferPerPixelLighting;
            FogEnabled = cloneSource.FogEnabled;
            FogColor = cloneSource.FogColor;
            FogStart = cloneSource.FogStart;
            FogEnd = cloneSource.FogEnd;
            Texture = cloneSource.Texture;
            TextureEnabled = cloneSource.TextureEnabled;
            VertexColorEnabled = cloneSource.VertexColorEnabled;
            DirectionalLight0 = new DirectionalLight(null, null, null, cloneSource.DirectionalLight0);
            DirectionalLight1 = new DirectionalLight(null, null, null, cloneSource.DirectionalLight1);
            DirectionalLight2 = new DirectionalLight(null, null, null, cloneSource.DirectionalLight2);
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 EmissiveColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        public float SpecularPower { get; set; }
        public float Alpha { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public bool LightingEnabled { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public DirectionalLight DirectionalLight0 { get; private set; }
        public DirectionalLight DirectionalLight1 { get; private set; }
        public DirectionalLight DirectionalLight2 { get; private set; }
        public bool FogEnabled { get; set; }
        public Vector3 FogColor { get; set; }
        public float FogStart { get; set; }
        public float FogEnd { get; set; }
        public Texture2D Texture { get; set; }
        public bool TextureEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }

        /// <summary>Turns lighting on with a key, a fill and a back light and a dim ambient colour.</summary>
        public void EnableDefaultLighting()
        {
            LightingEnabled = true;
            AmbientLightColor = new Vector3(0.05f, 0.1f, 0.18f);

            DirectionalLight0.Direction = Vector3.Normalize(new Vector3(-0.5f, -0.6f, -0.6f));
            DirectionalLight0.DiffuseColor = new Vector3(1f, 0.96f, 0.8f);
            DirectionalLight0.SpecularColor = new Vector3(1f, 0.96f, 0.8f);
            DirectionalLight0.Enabled = true;

            DirectionalLight1.Direction = Vector3.Normalize(new Vector3(0.7f, 0.35f, 0.6f));
            DirectionalLight1.DiffuseColor = new Vector3(0.96f, 0.76f, 0.4f);
            DirectionalLight1.SpecularColor = Vector3.Zero;
            DirectionalLight1.Enabled = true;

            DirectionalLight2.Direction = Vector3.Normalize(new Vector3(0.45f, -0.77f, 0.45f));
            DirectionalLight2.DiffuseColor = new Vector3(0.32f, 0.36f, 0.39f);
            DirectionalLight2.SpecularColor = new Vector3(0.32f, 0.36f, 0.39f);
            DirectionalLight2.Enabled = true;
        }

        public override Effect Clone() { return new BasicEffect(this); }
    }
}
