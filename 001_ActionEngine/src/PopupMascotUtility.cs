/*
 * Looks up a mascot's resources by id, either to place a clone of its popup model under a parent
 * or to assign a state-specific animator controller. Both methods do nothing when the id has no
 * resource, and ReplaceMascot then returns null.
 */
using UnityEngine;

public static class PopupMascotUtility {
    public enum MascotAnimationType {
        CLEAR,
        FAIL,
        START,
    }

    public static GameObject ReplaceMascot(Transform parent, string mascotId) {
        var dataManager = Backpack.Locator.Resolve<DataManager>();
        var mascotProvider = dataManager.GetProvider<MascotDataProvider>();
        var mascotResource = mascotProvider.GetResource(mascotId);

        if (mascotResource == null) {
            return null;
        }

        // Only the first child is destroyed, and immediately, so it is already gone before the
        // clone is parented.
        if (parent.childCount > 0) {
            var child = parent.transform.GetChild(0);
            UnityEngine.Object.DestroyImmediate(child.gameObject);
        }

        var modelObj = mascotResource.popupModel;
        // The source model is deactivated before cloning so the clone starts inactive until it is
        // parented; the source is reactivated afterwards.
        modelObj.SetActive(false);

        var modelTr = modelObj.transform;
        var clonedObj = UnityEngine.Object.Instantiate(modelObj) as GameObject;
        clonedObj.transform.SetParent(parent, modelTr.localPosition, modelTr.localScale, modelTr.rotation);
        clonedObj.SetActive(true);

        modelObj.SetActive(true);

        return clonedObj;
    }

    public static void SetupMascotAnimator(string mascotId, GameObject mascotObj, MascotAnimationType animType) {
        var dataManager = Backpack.Locator.Resolve<DataManager>();
        var mascotProvider = dataManager.GetProvider<MascotDataProvider>();
        var mascotResource = mascotProvider.GetResource(mascotId);

        if (mascotResource == null) {
            return;
        }

        RuntimeAnimatorController animController = null;

        // Each animation type maps to its own controller field on the resource.
        if (animType == MascotAnimationType.CLEAR) {
            animController = mascotResource.clearAnimController;
        } else if (animType == MascotAnimationType.FAIL) {
            animController = mascotResource.failAnimController;
        } else if (animType == MascotAnimationType.START) {
            animController = mascotResource.startAnimController;
        }

        // A resource without a controller for the requested type leaves the animator unchanged.
        if (animController == null) {
            return;
        }

        // Passing true finds an Animator even on inactive children.
        var animator = mascotObj.GetComponentInChildren<Animator>(true);
        animator.runtimeAnimatorController = animController;
    }
}
