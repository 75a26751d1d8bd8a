/// <summary>
/// Marks a component as part of a course's objects.
/// </summary>
public interface ICourseObjectComponent
{
}
