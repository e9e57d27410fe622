/*
 * Generic subclass of the element base with an empty static method.
 */
namespace MW2.Database.Skills {
	public class SkillInfoElement<T> : SkillInfoElementBase
		where T : SkillInfoElementBase {

		public static void CreateInstance() {



		}

	}
}
