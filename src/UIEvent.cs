/*
 * Plain data pair of an integer event type and a message.
 */
using UnityEngine;

public class UIEvent {

    public int EventType;
    public string EventMessage;
}
