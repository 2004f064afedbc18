/*
 * A graph node carrying an integer value. Dragging from a node builds an edge, which each Update
 * checks against the node under the pointer. On release OnEndDrag either attaches the edge, adding
 * this node's value to every node downstream, or spawns an intermediate node at the pointer.
 * SetValue recolours the node and its lines and drops sink links whose values no longer match.
 * SendItem routes charge items over outgoing edges in turn, and DeleteNode cascades through
 * connected edges and same-valued children, all of them reading and editing the incoming and
 * outgoing lists.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MoreMountains.NiceVibrations;
using Supernode;

public class Node : MonoBehaviour {
    public int value;
    /// <summary>
    /// Item whose value differed from this node's; it is held until a later edge attachment retries
    /// sending it, and a new mismatch replaces it and destroys the old one.
    /// </summary>
    [HideInInspector] public ChargeItem pendingItem;

    [HideInInspector] public bool isDeleted;

    private bool isDragging;
    /// <summary>
    /// True while no acceptable node is under the pointer, meaning a release creates a new
    /// intermediate node.
    /// </summary>
    private bool isAddingNewNode = true;
    private Edge dragEdge;
    
    public List<Edge> outgoing = new List<Edge>();
    public List<Edge> incoming = new List<Edge>();

    /// <summary>
    /// Round-robin counter into outgoing; it only grows and is reduced modulo the current edge
    /// count when used.
    /// </summary>
    private int nextEdgeToUse;
    private TextMesh text;

    /// <summary>
    /// Recomputed every frame during a drag; true when any node under the pointer was rejected.
    /// </summary>
    private bool isDragEndInvalid;
    private bool isHapticFeedbackPlayed;

    void Start() {
        text = GetComponentInChildren<TextMesh>();
        if (text != null) {
            text.text = value.ToString();
        }
        
        var originalScale = transform.localScale;
        transform.localScale = Vector3.zero;
        // Nodes grow from zero to their authored scale in 0.25 s, and SetUpdate(true) runs the
        // tween in unscaled time so it still plays while the time scale is zero.
        transform.DOScale(originalScale, 0.25f).SetUpdate(true);
    }
    
    void Update() {
        if (isDragging && Input.GetMouseButtonUp(0)) {
            isDragging = false;
            // After game over the half-built edge is discarded instead of attached.
            if (FindObjectOfType<LevelController>().isGameOver) {
                if (dragEdge != null) {
                    Destroy(dragEdge.gameObject);
                }
                return;
            }

            OnEndDrag();
        }

        // Reset before the scan so a rejection from an earlier frame does not linger.
        isDragEndInvalid = false;
        if (isDragging) {
            var worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            worldPos.z = 0;
            // Several colliders can overlap the pointer; each is checked, and the last one
            // accepted becomes the target.
            var hits = Physics2D.OverlapPointAll(worldPos);
            Collider2D hitResult = null;
            foreach (var hit in hits) {
                var hitNode = hit.GetComponent<Node>();
                if (hitNode == null) {
                    continue;
                }
                if (hit.GetComponent<SourceNode>() != null) {
                    isDragEndInvalid = true;
                    continue;
                }
                
                var isParallel = false;
                // An existing edge from this node to the hit node would make the new one a
                // duplicate.
                foreach (var inc in hitNode.incoming) {
                    if (inc.start == this) {
                        isParallel = true;
                        isDragEndInvalid = true;
                        break;
                    }
                }
                if (isParallel) {
                    continue;
                }
                
                var closesLoop = false;
                // Quick two-node check: if the hit node already feeds this node directly, linking
                // back would form a cycle.
                foreach (var inc in incoming) {
                    foreach (var hitOut in hitNode.outgoing) {
                        if (inc == hitOut) {
                            isDragEndInvalid = true;
                            closesLoop = true;
                            break;
                        }
                    }

                    if (closesLoop) {
                        break;
                    }
                }

                if (closesLoop) {
                    continue;
                }
                
                // Search backward from the starting node.
                var queue = new Queue<Node>();
                queue.Enqueue(this);

                while (queue.Count > 0) {
                    var node = queue.Dequeue();

                    if (node == hitNode) {
                        closesLoop = true;
                        isDragEndInvalid = true;
                        break;
                    }

                    foreach (var inc in node.incoming) {
                        queue.Enqueue(inc.start);
                    }
                }
                
                if (closesLoop) {
                    continue;
                }

                var isSinkInvalid = false;
                var sink = hitNode.GetComponent<SinkNode>();
                if (sink != null) {
                    // A sink accepts only a link carrying exactly its own value.
                    if (hitNode.value != value) {
                        isDragEndInvalid = true;
                        isSinkInvalid = true;                    
                    }
                }
                if (isSinkInvalid) {
                    continue;
                }

                hitResult = hit;
                // The line end snaps to the accepted node's centre rather than following the raw
                // pointer.
                worldPos = hitResult.transform.position;
            }
            
            isAddingNewNode = hitResult == null;

            if (!isAddingNewNode) {
                // The selection haptic fires once per entry onto a target and re-arms when the
                // pointer moves back to empty space.
                if (!isHapticFeedbackPlayed) {
                    isHapticFeedbackPlayed = true;

                    Utils.Haptic(HapticTypes.Selection);
                }
                
                var pos = hitResult.transform.position;
                pos.z = worldPos.z;
                dragEdge.lineRenderer.SetPosition(1, pos);
                dragEdge.end = hitResult.GetComponent<Node>();
            }
            else {
                if (dragEdge.lineRenderer != null) {
                    dragEdge.lineRenderer.SetPosition(1, worldPos);
                    dragEdge.end = null;
                }
                
                isHapticFeedbackPlayed = false;
            }

            // An invalid target hides the line's far end by making it fully transparent.
            var hoverColor = isDragEndInvalid ? Color.clear : Settings.GetInstance().GetColorForValue(value);
            dragEdge.lineRenderer.endColor = hoverColor;
        }
    }

    public void SetValue(int v) {
        // Deleted nodes ignore value changes, so propagation leaves nodes being torn down
        // untouched.
        if (isDeleted) {
            return;
        }

        value = v;
        
        var sr = GetComponent<SpriteRenderer>();
        if (sr != null) {
            sr.DOColor(Settings.GetInstance().GetColorForValue(v), 0.3f);
        }

        foreach (var inc in incoming) {
            var c = inc.lineRenderer.endColor;
            var t = Settings.GetInstance().GetColorForValue(v);
            // The tween animates a local copy and writes each step into the line renderer,
            // blending from the current colour to the new one over 0.3 s.
            DOTween.To(() => c, x => c = inc.lineRenderer.endColor = x, t, 0.3f);
        }

        // Walks backwards so indexes stay valid if deleting an edge removes it from outgoing, as
        // RemoveOutcoming does.
        for (var ii = outgoing.Count - 1; ii >= 0; ii--) {
            var o = outgoing[ii];
            var c = o.lineRenderer.startColor;
            var t = Settings.GetInstance().GetColorForValue(v);
            DOTween.To(() => c, x => c = o.lineRenderer.startColor = x, t, 0.3f);

            // A link into a sink must carry the sink's value, so a change here breaks any sink
            // link that no longer matches.
            if (o.end.GetComponent<SinkNode>() != null) {
                if (o.end.value != o.start.value) {
                    o.DeleteEdge();
                }
            }
        }

        if (text != null) {
            text.text = v.ToString();
        }
    }

    public virtual void OnBeginDrag() {
        if (isDeleted) {
            return;
        }

        isDragging = true;

        // The edge is parented under the shared line container and starts as a zero-length line at
        // this node, coloured for this node's value.
        var edgeGo = Instantiate(Settings.GetInstance().edge);
        edgeGo.transform.parent = Settings.GetInstance().lineContainer.transform;

        dragEdge = edgeGo.GetComponent<Edge>();
        dragEdge.start = this;
        dragEdge.lineRenderer = edgeGo.GetComponent<LineRenderer>();
        dragEdge.lineRenderer.startColor = Settings.GetInstance().GetColorForValue(value);
        dragEdge.lineRenderer.endColor = Settings.GetInstance().GetColorForValue(value);

        var pos = transform.position;
        // The line's z is fixed at 0.1 whatever this node's own depth is.
        pos.z = 0.1f;
        dragEdge.lineRenderer.SetPosition(0, pos);
        dragEdge.lineRenderer.SetPosition(1, pos);
    }

    private void OnEndDrag() {
        // An invalid or deleted drag destroys the edge, and nothing joins the graph.
        if (isDragEndInvalid || isDeleted) {
            if (dragEdge != null) {
                Destroy(dragEdge.gameObject);
            }
            return;
        }

        if (isAddingNewNode) {
            var pos = dragEdge.lineRenderer.GetPosition(1);
            // The new node takes the line's end point but this node's depth, and SetValue gives it
            // this node's value and colour.
            pos.z = transform.position.z;
            var go = Instantiate(Settings.GetInstance().intermediateNode);
            go.transform.parent = Settings.GetInstance().nodeContainer.transform;
            go.transform.position = pos;
            var node = go.GetComponent<Node>();
            node.incoming.Add(dragEdge);
            node.SetValue(value);

            dragEdge.end = node;
        }
        else {
            AudioController.GetInstance().PlayOneShot(AudioController.GetInstance().attachEdgeSound);

            dragEdge.end.incoming.Add(dragEdge);

            // For sinks, fade the line end into the UI color and make it thinner.
            if (dragEdge.end.GetComponent<SinkNode>() != null) {
                var c = dragEdge.lineRenderer.endColor;
                var t = Settings.GetInstance().uiColor;
                DOTween.To(() => c, x => c = dragEdge.lineRenderer.endColor = x, t, 0.3f);

                dragEdge.lineRenderer.widthMultiplier = 0.12f;
            }

            dragEdge.end.transform.DOShakeScale(1, 0.1f, 5);

            // Breadth-first propagation: every node reached downstream gets this node's value
            // added, e.g. a 2 dragged into a node holding 3 makes it 5, and each node below it
            // also gains 2. The loop ends when an edge into a sink is dequeued.
            var queue = new Queue<Edge>();
            queue.Enqueue(dragEdge);

            while (queue.Count != 0) {
                var e = queue.Dequeue();
                if (e.end.GetComponent<SinkNode>() != null) {
                    if (e.end != dragEdge) {
                        if (e.end.value != e.start.value) {
                            e.DeleteEdge();
                        }
                    }
                    break;
                }
                e.end.SetValue(e.end.value + value);
                foreach (var outEdge in e.end.outgoing) {
                    queue.Enqueue(outEdge);
                }
            }
            
            GameEvents.Dispatch(GameEvents.OnEdgeAttached, dragEdge.end);
        }

        // The edge is finished and recorded as outgoing only after its target side is set, so the
        // pending item retried next can travel over it.
        dragEdge.FinishEdge();
        outgoing.Add(dragEdge);

        if (pendingItem != null) {
            SendItem(pendingItem);
        }
    }

    public virtual void SendItem(ChargeItem item) {
        // With nowhere to go, the item is destroyed rather than held.
        if (outgoing.Count == 0) {
            Destroy(item.gameObject);
            return;
        }

        item.path.Add(this);

        if (item.value == value) {
            // Types match, send
            var edge = outgoing[nextEdgeToUse % outgoing.Count];
            nextEdgeToUse++;
            item.TravelEdge(edge);
        }
        else {
            // Wrong type, queue
            if (pendingItem != null) {
                // Kick out existing item
                Destroy(pendingItem.gameObject);
            }
            pendingItem = item;
        }
    }

    public virtual void DeleteNode(bool omitSounds = false) {
        if (isDeleted) {
            return;
        }
        
        // Marked first so re-entrant calls from the edge deletions below return immediately.
        isDeleted = true;

        if (!omitSounds) {
            if (GetComponent<SinkNode>() != null) {
                Utils.Haptic(HapticTypes.Success);
            }
            else {
                Utils.Haptic(HapticTypes.MediumImpact);                
            }
        }
        
        if (!omitSounds) {
            AudioController.GetInstance().PlayOneShot(AudioController.GetInstance().nodeRemovalSound);            
        }
        
        // Completes any running tween on the transform, such as the spawn scale-up, before the 0.4
        // s shrink that ends in Destroy.
        transform.DOComplete();
        transform.DOScale(0, 0.4f).SetEase(Ease.InExpo).OnComplete(() => {
            Destroy(gameObject);
        });

        for (var ii = outgoing.Count - 1; ii >= 0; ii--) {
            var node = outgoing[ii].end;
            
            // Key: delete the downstream NODES (if not a sink)
            if (node.GetComponent<SinkNode>() == null && node.value == value) {
                node.DeleteNode();
            }
            else {
                outgoing[ii].DeleteEdge(omitSounds);
            }
        }

        for (var ii = incoming.Count - 1; ii >= 0; ii--) {
            incoming[ii].DeleteEdge(omitSounds);
        }

        // A drag in progress is cancelled so no loose line is left behind.
        if (dragEdge != null) {
            Destroy(dragEdge.gameObject);
            isDragging = false;
        }

        if (pendingItem != null) {
            Destroy(pendingItem.gameObject);
        }
    }
    
    public void RemoveOutcoming(Edge e, bool isSinkRemoved = false, bool isLinkRemoved = false) {
        outgoing.Remove(e);
        
        // Runs only once the last outgoing edge is gone. With isSinkRemoved, a non-source node
        // deletes itself silently, because the same flag is passed as omitSounds; otherwise an
        // intermediate node is shown inactive unless the edge went through link removal.
        if (outgoing.Count == 0) {
            if (isSinkRemoved) {
                if (GetComponent<SourceNode>() == null) {
                    // Delete if everything connected to this node has been removed.
                    DeleteNode(isSinkRemoved);
                }
            }
            else {
                var intermediateNode = GetComponent<IntermediateNode>();
                if (intermediateNode != null && !isLinkRemoved) {
                    // Set to inactive if this node lost the last outcoming node.
                    intermediateNode.ShowInactive();
                }
            }
        }
    }
}
