/*
 * An IPropViewModel in which every method has an empty body, so calls on it have no effect.
 */
using UnityEngine;

public class DummyPropViewModel : IPropViewModel {
    public DummyPropViewModel() {
    }

    public void Occupy(string playerId) {
    }

    public void ResetOccupy() {
    }

    public void SetNewPos(Vector3 newPos) {
    }
}
