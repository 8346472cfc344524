/// <summary>
/// Holds one body part's current health, starting at 100 for each new part.
/// </summary>
[System.Serializable]
public class BodyPart
{
    public float currentHealth = 100;
}
