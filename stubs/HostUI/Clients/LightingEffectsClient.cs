// Stand-in for the host UI's client of the service's lighting effects: records each test effect it is asked to run.
using System.Collections.Generic;
using Contract.TestEffectLib;

namespace Ixtelin.Synapse3.Common
{
    public class LightingEffectsClient
    {
        public static readonly List<TestEffect> TestedEffects = new List<TestEffect>();

        public void TestEffect(TestEffect effect)
        {
            lock (TestedEffects)
                TestedEffects.Add(effect);
        }
    }
}
