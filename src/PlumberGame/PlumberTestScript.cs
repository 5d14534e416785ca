/*
 * An empty class in the PlumberGame namespace with no members.
 */
using UnityEngine;

namespace PlumberGame
{
	public class PlumberTestScript
	{
	}
}
