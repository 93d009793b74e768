/*
 * Outcomes a connection attempt can report, numbered 0 for Success through 3 for
 * ServerDownForMaintenence, in declaration order.
 */
using UnityEngine;
using ElriVex.Auth.GoogleNative;
using ElriVex.Controller;
using ElriVex.Serializer;
using Gen;
using ElriVex.Component;
using Core;

namespace ElriVex.Auth
{
	public enum ConnectionStatus {
		Success,
		ProtocolMismatch,
		Error,
		ServerDownForMaintenence
	}
}
