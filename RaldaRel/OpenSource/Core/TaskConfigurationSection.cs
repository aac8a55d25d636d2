/*
 * Named configuration section for tasks, adding nothing to ServiceConfigurationSection beyond its
 * name.
 */
namespace RaldaRel.OpenSource.Core
{
    public class TaskConfigurationSection : ServiceConfigurationSection
    {
        public const string SectionName = "taskConfiguration";

        public TaskConfigurationSection() 
            : base() 
        {

        }
    }

}
