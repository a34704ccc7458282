/*
 * A resource type for castle sites that adds nothing to BaseResource.
 */
using UnityEngine;

public class CastlePlace : BaseResource
{

}
