/*
 * Factory for collision effects driven by a LuaRunner script: a timer effect aimed at its own
 * entity, and healers whose script is assembled as text from spliced values; each effect has
 * PrepareRun called before it is returned.
 */
using br=Yargis.ByteReplace;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Yargis.Components
{
    static class CollisionEffect
    {
        static internal ICollisionEffect MakeContinualTimer()
        {
            string emptyScript = "";
            // The collide filter is limited to entities that have an HP component.
            CollisionEffect<float> eff = new CollisionEffect<float>()
            {
                Effect = (LuaRunner)emptyScript,
                TargetFilter = EntitySelector.Self,
                Name = "TimerEffect",
                TargetCollidedOnly = false,
                CollideFilter = new EntitySelector(new HasComponentCriteria(CompNames.HP)),
            };
            eff.Effect.PrepareRun();
            return eff;
        }

        static internal ICollisionEffect MakeContinualHealer(float healingAmount)
        {
            // Defaults: duration 0.75, particle rate 10, magenta healing and indian red ring
            // colours, and not addable.
            return MakeContinualHealer
                (healingAmount, 0.75f, 10, Color.Magenta, Color.IndianRed);
        }

        static internal ICollisionEffect MakeContinualHealer
            (float healingAmount, float healingDuration, float particleRate,
             Color healingColor, Color ringColor)
        {
            return MakeContinualHealer
                (healingAmount, healingDuration, particleRate,
                 healingColor, ringColor, false);
        }

        static internal ICollisionEffect MakeContinualHealer
            (float healingAmount, float healingDuration, float particleRate,
             Color healingColor, Color ringColor, bool addable)
        {
            // Colours are written as constructor text, e.g. Magenta becomes
            // "Microsoft.Xna.Framework.Color(255, 0, 255, 255)".
            var hcolor = string.Format
                ("Microsoft.Xna.Framework.Color({0}, {1}, {2}, {3})",
                 healingColor.R, healingColor.G, healingColor.B, healingColor.A);
            var rcolor = string.Format
                ("Microsoft.Xna.Framework.Color({0}, {1}, {2}, {3})",
                 ringColor.R, ringColor.G, ringColor.B, ringColor.A);
            // The addable flag only picks which of two function names is spliced into the script.
            var f = addable ? "ColEffMath.AddHealth" : "ColEffMath.Heal";
            // Numbers use the invariant format so 0.75 stays "0.75" under a culture with a decimal
            // comma; the same br.vc piece sits between each pair of spliced values.
            var run =
                br.vc(1083421024) + f + br.vc(1083421154) +
                healingAmount.ToString(NumberFormatInfo.InvariantInfo) + br.vc(1083376198) +
                healingDuration.ToString(NumberFormatInfo.InvariantInfo) + br.vc(1083376198) +
                particleRate.ToString(NumberFormatInfo.InvariantInfo) + br.vc(1083376198) +
                hcolor + br.vc(1083376198) +
                rcolor + br.vc(1083421078);
            CollisionEffect<int> eff = new CollisionEffect<int>()
            {
                Effect = (LuaRunner)run,
                Invokable = true,
                TargetFilter = EntitySelector.Self,
                Name = "HealEffect",
                TargetCollidedOnly = false,
            };
            eff.Effect.PrepareRun();
            return eff;
        }
    }
}
