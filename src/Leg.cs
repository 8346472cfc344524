/// <summary>
/// A leg body part; it adds nothing to BodyPart's health.
/// </summary>
[System.Serializable]
public class Leg : BodyPart
{
}
