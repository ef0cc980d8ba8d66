/*
 * Declares a class in the DentedPixel namespace that has no members.
 */
namespace DentedPixel {

	public class LeanDummy {

	}
}
