using UnityEngine;

namespace UnityTest
{
    /// <summary>
    /// Helpers to check assertions on game objects and components
    /// </summary>
    public static class Assertions
    {
        /// <summary>
        /// The overloads gather AssertionComponents from the scene, a single component or a game
        /// object, and all feed the array version. In debug builds, that version counts each check,
        /// runs the action's Compare and marks and reports failures.
        /// </summary>
        public static void CheckAssertions()
        {
            // FindObjectsOfType returns only active loaded objects, so assertions on inactive
            // objects are skipped.
            var assertions = Object.FindObjectsOfType(typeof(AssertionComponent)) as AssertionComponent[];
            CheckAssertions(assertions);
        }

        public static void CheckAssertions(AssertionComponent assertion)
        {
            CheckAssertions(new[] { assertion });
        }

        public static void CheckAssertions(GameObject gameObject)
        {
            CheckAssertions(gameObject.GetComponents<AssertionComponent>());
        }

        public static void CheckAssertions(AssertionComponent[] assertions)
        {
            // In non-debug builds nothing runs, including the checksPerformed counter.
            if (!Debug.isDebugBuild) return;
            foreach (var assertion in assertions)
            {
                assertion.checksPerformed++;
                var success = assertion.Action.Compare();
                if (!success)
                {
                    assertion.hasFailed = true;
                    assertion.Action.Fail(assertion);
                }
            }
        }
    }
}
