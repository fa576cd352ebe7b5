using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Gives the roles of each round's assignment: preloaded (as a coroutine) before the round, then taken once.
/// </summary>
public interface RoleGenerator
{
    IEnumerator PreLoadRoles(List<Actor> actorList);
    bool AreRolesPreloaded();
    List<ROLETYPETHEATRE> GetGeneratedRoles();
}
