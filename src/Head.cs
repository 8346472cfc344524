/// <summary>
/// The head body part; it adds nothing to BodyPart's health.
/// </summary>
[System.Serializable]
public class Head : BodyPart
{
}
