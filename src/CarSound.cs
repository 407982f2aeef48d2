/// <summary>
/// The online car's sound: CarSoundTrain under the name NetworkPlayer enables.
/// </summary>
public class CarSound : CarSoundTrain
{
}
