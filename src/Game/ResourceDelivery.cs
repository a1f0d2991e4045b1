/*
 * A timed delivery that carries a Resource value.
 */
using UnityEngine;

namespace Game
{
public class ResourceDelivery : TimeDurable
{
public Resource resources;

}
}
