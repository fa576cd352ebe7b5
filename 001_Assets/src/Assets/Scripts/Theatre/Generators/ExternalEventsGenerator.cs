using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Gives the external event of a rehearsal: preloaded (as a coroutine) before the round, then taken once.
/// </summary>
public interface ExternalEventsGenerator
{
    IEnumerator PreLoadExternalEvent(List<Actor> actorList, int minAffectActors, int maxAffectedActors);
    bool IsExternalEventPreloaded();
    ExternalEvent GetExternalEvent();
}
