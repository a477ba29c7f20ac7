/*
 * Base of every scene test: xUnit makes a new instance per test, so the constructor rebuilds the
 * shared static Scene each time, and the assembly setting runs tests one at a time so none share
 * it at once.
 */
using UnityEngine;
using WheelsOnRun.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WheelsOnRun.Tests
{
    /// <summary>Each test builds the example's scene afresh and drives it with the example's commands.</summary>
    public abstract class SceneTest
    {
        protected SceneTest() => Scene.Build();

        protected static void Run(params string[] lines)
        {
            foreach (string line in lines) { Commands.Run(line); }
        }

        protected static T Get<T>(string name) => Scene.Find(name).GetComponent<T>();

        protected static RectTransform Rect(string name) => (RectTransform)Scene.Find(name).transform;

        protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            Assert.Equal(expected.x, actual.x, tolerance);
            Assert.Equal(expected.y, actual.y, tolerance);
            Assert.Equal(expected.z, actual.z, tolerance);
        }

        /// <summary>
        /// Compares by the absolute dot product, which is 1 for q and for -q alike since both are
        /// the same rotation.
        /// </summary>
        protected static void SameRotation(Quaternion expected, Quaternion actual) =>
            Assert.Equal(1f, System.MathF.Abs(expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w), 0.000001f);
    }
}
