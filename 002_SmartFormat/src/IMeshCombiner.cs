/// <summary>
/// Reports whether meshes are combined, not combined, or broken.
/// </summary>
public interface IMeshCombiner {
    MeshCombinedState ComputeCombinedState();
}

public enum MeshCombinedState { COMBINED, NOT_COMBINED, BROKEN }
