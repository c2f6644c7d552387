/*
 * Gathers every loaded Animator and adds a per-frame row for each, named after its GameObject. For
 * each new pair of GameObject name and size it also stores optimizability, controller name, root
 * motion and culling mode in the property table.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Braririx.test.autotest.Plugins
{
    public class KAnimator
    {
        public bool isOptimizable;
        public string runtimeAnimatorControllerName;
        public bool applyRootMotion;
        public AnimatorCullingMode cullingMode;
    }

    public class AnimatorHelper : KResource
    {
        public AnimatorHelper() : base("Animator") { }
        public override void Extract()
        {
            Animator[] animators = (Animator[])Resources.FindObjectsOfTypeAll(typeof(Animator));
            foreach (Animator o in animators)
            {
                float size = Profiler.GetRuntimeMemorySize(o) / 1024f;
                int id = o.GetInstanceID();
                // Stays empty if no GameObject is found, so all such Animators share the
                // empty-name key for their size.
                string path = "";
                if (o.gameObject != null)
                {
                    path = o.gameObject.name;
                }
                bool isOptimizable = o.isOptimizable;
                // Defaults to empty when no controller is assigned, so the output column is blank
                // instead of failing on a null reference.
                string runtimeAnimatorControllerName = "";
                if (o.runtimeAnimatorController != null)
                {
                    runtimeAnimatorControllerName = o.runtimeAnimatorController.name;
                }
                bool applyRootMotion = o.applyRootMotion;
                AnimatorCullingMode cullingMode = o.cullingMode;
                // Keys are GameObject names, not Animator names. Two objects with the same name
                // and size share one entry, and only the first one's settings are kept.
                if (!HasExist(path, size))
                {
                    AddProperytTab(path, size, new KAnimator
                    {
                        isOptimizable = isOptimizable,
                        runtimeAnimatorControllerName = runtimeAnimatorControllerName,
                        applyRootMotion = applyRootMotion,
                        cullingMode = cullingMode
                    });
                }
                AddResourceRealData(path, size, id);
            }
        }
        public override string ToStringProperytTableData(object objectData)
        {
            KAnimator animator = (KAnimator)objectData;
            // Column order is isOptimizable, controller name, applyRootMotion, cullingMode, for
            // example "False@@Hero@@True@@AlwaysAnimate".
            return string.Format(
                "{0}@@{1}@@{2}@@{3}",
                animator.isOptimizable,
                animator.runtimeAnimatorControllerName,
                animator.applyRootMotion,
                animator.cullingMode
            );
        }
    }
}
