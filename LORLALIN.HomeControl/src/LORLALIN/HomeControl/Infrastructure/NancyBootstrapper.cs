/*
 * Adds four static-content folders to Nancy's default conventions. Requests under each URL prefix
 * are served from the folder of the same name under the root path.
 */
namespace LORLALIN.HomeControl.Infrastructure
{
    using Nancy;
    using Nancy.Conventions;

    public class NancyBootstrapper : DefaultNancyBootstrapper
    {
        protected override void ConfigureConventions(NancyConventions conventions)
        {
            // Keeps Nancy's default conventions before the extra folders are added.
            base.ConfigureConventions(conventions);

            conventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("Scripts", "Scripts"));
            conventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("CSS", "CSS"));
            conventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("Fonts", "Fonts"));
            conventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("Images", "Images"));
        }
    }
}
