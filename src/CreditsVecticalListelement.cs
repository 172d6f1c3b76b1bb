/// <summary>
/// Adds no members to ScrollListElement; it exists as its own distinct type.
/// </summary>
public class CreditsVecticalListelement : ScrollListElement
{
}
