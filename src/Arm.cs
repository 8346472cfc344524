/// <summary>
/// An arm body part; it adds nothing to BodyPart's health.
/// </summary>
[System.Serializable]
public class Arm : BodyPart
{
}
