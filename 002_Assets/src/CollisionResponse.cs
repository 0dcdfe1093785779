public enum CollisionResponse
{
	full, // response: destroys (restitution = 0) or bounces (restitution ~= 1)
	sensor, // no response, just notification of the collision
	disabled, // no response, no notification, basically it's a ghost
	immovable // no response, no itération with other objects
}
