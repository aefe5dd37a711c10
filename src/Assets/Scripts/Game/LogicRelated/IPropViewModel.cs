/*
 * Props' view side: mark one as occupied by a player id, clear that, or move it.
 */
using UnityEngine;

public interface IPropViewModel
{
    void Occupy(string playerId);

    void ResetOccupy();

    void SetNewPos(Vector3 newPos);
}
