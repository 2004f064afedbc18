/*
 * Turns a short, nearly stationary tap on empty space into removal of the nearest link. Update
 * detects the tap and finds the closest edge whose span contains the tap's projection. It then
 * deletes the nodes fed only through that edge, then the edge itself, and plays a sound and a
 * pop-up mark. Click state lives in static fields shared by every instance, so input is read once
 * per frame by whichever instance updates first, and LateUpdate clears the flags for the next
 * frame. Nothing runs while the time scale is near zero, which is how a paused game blocks
 * removals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Supernode;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Analytics;

public class LineClickListener : MonoBehaviour {
    
    /// <summary>
    /// Upper bound in seconds between press and release for a press to count as a tap; a 0.6 s hold
    /// is ignored.
    /// </summary>
    static readonly float MAX_CLICK_DURATION = 0.5f;

    static Vector3 mouseDownPosition;
    static float mouseDownTime;
    /// <summary>
    /// Set after the first instance reads input in a frame so the other instances skip the input
    /// step; reset in LateUpdate.
    /// </summary>
    static bool mouseInputHandled;
    /// <summary>
    /// Raised when a tap landed on no collider; cleared in LateUpdate, so it only survives the
    /// current frame.
    /// </summary>
    static bool maybeRemovedLink;
    static Vector3 mouseWorldPosition;
    
    public GameObject edgeRemovalIcon;
    
    void Update() {
        if (Math.Abs(Time.timeScale) < 0.001f) {
            return;
        }

        if (!mouseInputHandled) {
            if (Input.GetMouseButtonDown(0)) {
                mouseDownTime = Time.time;
                mouseDownPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }

            if (Input.GetMouseButtonUp(0)) {
                var timeSinceMouseDown = Time.time - mouseDownTime;
                if (timeSinceMouseDown < MAX_CLICK_DURATION) {
                    mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    var dist = Vector3.Distance(mouseDownPosition, mouseWorldPosition);
                    // Press and release must be under 0.1 world units apart, so tiny drags still
                    // count as taps.
                    if (dist < 0.1f) {
                        // Z is zeroed because OverlapPoint and the edge distances below work in
                        // the 2D plane.
                        mouseWorldPosition.z = 0;
                        // Make sure that the point wasn't on a node.
                        var hitResult = Physics2D.OverlapPoint(mouseWorldPosition);
                        if (hitResult == null) {
                            maybeRemovedLink = true;
                        }
                    }
                }
            }
        }

        mouseInputHandled = true;

        if (maybeRemovedLink) {
            // Find the closest line.
            Edge closestEdge = null;
            float closestDist = float.MaxValue;
            Vector3 closestPoint = Vector3.zero;
            var edges = FindObjectsOfType<Edge>();
            foreach (var edge in edges) {
                var nodeA = edge.start.transform.position;
                var nodeB = edge.end.transform.position;

                // Projects the tap onto the infinite line through both nodes; if the nodes
                // coincide the normalized direction is zero and the projection collapses onto
                // nodeA.
                var projectedPoint = nodeA + Vector3.Project(mouseWorldPosition - nodeA, (nodeB - nodeA).normalized);
                var distToLine = Vector3.Distance(projectedPoint, mouseWorldPosition);
                
                // Edges farther than the configured threshold are never candidates, even when no
                // other edge is closer.
                if (distToLine < Supernode.Settings.GetInstance().maxDistToLineDelete) {
                    
                    if (distToLine < closestDist) {
                        // Only projections lying between the nodes are kept, e.g. (5,0) is 5 from A
                        // on a 4-long link and is rejected.
                        var linkLength = Vector3.Distance(nodeA, nodeB);
                        var distAToProjected = Vector3.Distance(nodeA, projectedPoint);
                        var distBToProjected = Vector3.Distance(nodeB, projectedPoint);
                        
                        // Both distances must be strictly below the length, so a projection
                        // exactly on an endpoint is also rejected, e.g. landing on B makes the
                        // distance from A equal the length.
                        if (distAToProjected < linkLength && distBToProjected < linkLength) {
                            closestDist = distToLine;
                            closestEdge = edge;
                            closestPoint = projectedPoint;
                        }
                    }
                }
            }

            if (closestEdge != null) {
                // Find all nodes starting from the removed edge to sinks.
                var queue = new Queue<Edge>();
                queue.Enqueue(closestEdge);
                var nodes = new List<Node>();
                // The walk stops at sinks and at any node with more than one incoming edge, since
                // such a node still has another feed and survives the removal.
                while (queue.Count != 0) {
                    var edge = queue.Dequeue();
                    if (edge.end.GetComponent<SinkNode>() != null) {
                        continue;
                    }

                    if (edge.end.incoming.Count > 1) {
                        continue;
                    }
                    
                    foreach (var outEdge in edge.end.outgoing) {
                        queue.Enqueue(outEdge);
                    }
                    
                    nodes.Add(edge.end);
                }
                // Reversing the breadth-first order deletes the farthest nodes first, before the
                // nodes that feed them.
                nodes.Reverse();
                foreach (var node in nodes) {
                    // Passing true suppresses each node's haptics and removal sound; the single
                    // link sound below plays instead.
                    node.DeleteNode(true);
                }
                
                closestEdge.DeleteEdge(false);
                AudioController.GetInstance().PlayOneShot(AudioController.GetInstance().linkRemovalSound);

                // Instantiate animated edge removal mark.
                var removalIcon = Instantiate(edgeRemovalIcon, closestPoint, Quaternion.identity);
                // The mark pops from zero to full size in 0.1 s, waits 0.5 s, fades over 0.2 s and
                // is then destroyed, about 0.8 s in all.
                removalIcon.transform.localScale = Vector2.zero;
                removalIcon.transform
                    .DOScale(Vector3.one, 0.1f)
                    .OnComplete(() => {
                        removalIcon.GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(0.5f)
                            .OnComplete(() => {
                                Destroy(removalIcon);
                            });
                    });
            }
        }
    }

    /// <summary>
    /// Runs after every instance's Update, so clearing the shared flags here lets the next frame's
    /// first Update read input again.
    /// </summary>
    void LateUpdate() {
        maybeRemovedLink = false;
        mouseInputHandled = false;
    }
}
