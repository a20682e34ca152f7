/// <summary>
/// The axis a pointer turns about.
/// </summary>
public enum ConstraintAxis { X, Y, Z }
