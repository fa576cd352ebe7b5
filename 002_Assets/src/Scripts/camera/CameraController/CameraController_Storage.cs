/// <summary>
/// Declares an empty class; it has no fields, methods or behaviour.
/// </summary>
public class CameraController_Storage {
}
