/*
 * Builds a dotted path of ConnectorNode instances between two campaign nodes and controls how it
 * looks. Setup must run first: it stores both endpoints, spaces the dots along the straight line
 * between them and keeps the dots in both orders, and every other method reads those lists. The
 * two animation coroutines pick the order that starts at the given node and push a lit band along
 * the dots. SetSprites colors all dots by the factions of the two endpoints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HiveJump.Campaign {
    public class SegmentedConnector : MonoBehaviour {
        #region Variables

        public ConnectorNode connectorNodePrefab;
        public Sprite defaultConnector;
        public Sprite humanConnector;
        public Sprite humanLitConnector;
        public Sprite enemyConnector;
        public Sprite enemyLitConnector;

        // Components
        private RectTransform rectTransform;

        // Nodes
        private CampaignNode firstNode;
        private CampaignNode secondNode;
        /// <summary>
        /// Dots ordered from firstNode toward secondNode. Only Setup fills this list, so the
        /// animations and SetSprites hit a null list if Setup has not been called.
        /// </summary>
        private List<ConnectorNode> connectorNodes;
        /// <summary>
        /// The same dot objects in the opposite order, used when an animation starts from any node
        /// other than firstNode.
        /// </summary>
        private List<ConnectorNode> reverseConnectorNodes;
        #endregion

        #region Initialization

        /// <summary>
        /// Called when this component is instantiated.
        /// </summary>
        private void Awake() {
            // Grab components from attached objects
            rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Initializes the segmented connector between two nodes.
        /// </summary>
        /// <param name="nodeA">First node.</param>
        /// <param name="nodeB">Second node.</param>
        public void Setup(CampaignNode nodeA, CampaignNode nodeB) {
            // Store nodes
            firstNode = nodeA;
            secondNode = nodeB;

            // Get node positions
            Vector2 firstPosition = nodeA.transform.position;
            Vector2 secondPosition = nodeB.transform.position;

            // Get screen-normalized node positions
            Vector2 firstNormalPosition = firstPosition;
            Vector2 secondNormalPosition = secondPosition;

            // Dividing by the screen size makes the dot count depend on the distance as a fraction
            // of the screen rather than in pixels, so dots stay about equally dense at any
            // resolution.
            firstNormalPosition.x /= Screen.width;
            firstNormalPosition.y /= Screen.height;
            secondNormalPosition.x /= Screen.width;
            secondNormalPosition.y /= Screen.height;

            // Get number of connector nodes to allocated
            int numberOfConnectorNodes = 1 + Mathf.CeilToInt(Vector2.Distance(firstNormalPosition, secondNormalPosition) / 0.02f);

            // Determine spacing between nodes
            float connectorDistance = Vector2.Distance(firstPosition, secondPosition) / numberOfConnectorNodes;

            // Configure connector RectTransform
            rectTransform.anchorMin = new Vector2(0.0f, 0.0f);
            rectTransform.anchorMax = new Vector2(1.0f, 1.0f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);

            // Get direction from start to finish
            Vector2 direction = secondPosition - firstPosition;
            direction.Normalize();

            // Instantiate nodes
            connectorNodes = new List<ConnectorNode>();

            // Indices run from 1 to the count, so the first dot sits one spacing away from
            // firstNode and the last lands on secondNode. Example: a normalized distance of 0.05
            // gives 1 + ceil(2.5) = 4 dots, and over 200 pixels the spacing is 50, placing dots at
            // 50, 100, 150 and 200. Coincident endpoints give one dot with zero spacing, placed on
            // firstNode.
            for (int nodeIndex = 1; nodeIndex <= numberOfConnectorNodes; nodeIndex++) {
                // Create connector node
                ConnectorNode connectorNode = Instantiate(connectorNodePrefab);
                // Passing false keeps the prefab's local layout values relative to this container.
                // The world position is then overwritten below.
                connectorNode.transform.SetParent(this.gameObject.transform, false);

                // Determine position in between two nodes
                Vector2 nodePosition = firstPosition + (nodeIndex * connectorDistance * direction);

                // Floor node position to avoid weird rendering
                nodePosition.x = Mathf.Floor(nodePosition.x);
                nodePosition.y = Mathf.Floor(nodePosition.y);

                // Set node position
                connectorNode.transform.position = nodePosition;

                // Configure node RectTransform
                RectTransform nodeRectTransform = connectorNode.GetComponent<RectTransform>();
                RectTransform containerRectTransform = rectTransform;

                // Adjust RectTransform anchors to fit within the container
                Vector2 newAnchorMin = new Vector2(nodeRectTransform.anchorMin.x + (nodeRectTransform.offsetMin.x / containerRectTransform.rect.width),
                                                   nodeRectTransform.anchorMin.y + (nodeRectTransform.offsetMin.y / containerRectTransform.rect.height));
                Vector2 newAnchorMax = new Vector2(nodeRectTransform.anchorMax.x + (nodeRectTransform.offsetMax.x / containerRectTransform.rect.width),
                                                   nodeRectTransform.anchorMax.y + (nodeRectTransform.offsetMax.y / containerRectTransform.rect.height));

                // The two vectors above fold each offset into the anchors as a fraction of the
                // container size. For example, anchorMin.x 0.5 with offsetMin.x -8 in an 800-wide
                // container becomes 0.49. Once the offsets are zeroed, the dot keeps its current
                // rectangle but now stretches and moves with the container.
                nodeRectTransform.anchorMin = newAnchorMin;
                nodeRectTransform.anchorMax = newAnchorMax;

                // Reset node offsets
                nodeRectTransform.offsetMax = nodeRectTransform.offsetMin = new Vector2(0.0f, 0.0f);

                connectorNodes.Add(connectorNode);
            }

            // Copying before Reverse leaves connectorNodes in its original order, and both lists
            // share the same dot objects.
            reverseConnectorNodes = new List<ConnectorNode>(connectorNodes);
            reverseConnectorNodes.Reverse();
        }

        /// <summary>
        /// Plays flowing animation for nodes and connectors.
        /// </summary>
        public IEnumerator PlaySpreadAnimation(CampaignNode startingNode) {
            // Any starting node other than firstNode, not only secondNode, selects the reversed
            // order.
            List<ConnectorNode> nodes = (startingNode == firstNode ? connectorNodes : reverseConnectorNodes);

            int loopCount = 3;
            // Each of the three passes takes Count + 3 steps of this delay, so the whole animation
            // lasts 2 times (Count + 3) / Count seconds, for example 3.5 seconds for 4 dots.
            float delay = 2.0f / (loopCount * nodes.Count);

            // The first dot's scale, read once when the coroutine starts, is the value dots go
            // back to once the band has passed.
            Vector3 defaultScale = nodes[0].transform.localScale;
            Vector3 mediumScale = new Vector3(1.2f, 1.2f, 1.0f);
            Vector3 largeScale = new Vector3(1.4f, 1.4f, 1.0f);

            for(int loop = 0; loop < loopCount; loop++) {
                // The three extra steps let the band run past the far end. At step i, dot i turns
                // enemyConnector at medium scale, dots i-1 and i-2 become enemyLitConnector at
                // large scale, dot i-3 drops back to medium and dot i-4 is reset to
                // defaultConnector. Each guard keeps its index inside the list.
                for(int i = 0; i < nodes.Count + 3; i++) {
                    if(i < nodes.Count) {
                        nodes[i].image.sprite = enemyConnector;
                        nodes[i].transform.localScale = mediumScale;
                    }

                    if(i > 0 && i <= nodes.Count) {
                        nodes[i - 1].image.sprite = enemyLitConnector;
                        nodes[i - 1].transform.localScale = largeScale;
                    }

                    if(i > 1 && i <= nodes.Count + 1) {
                        nodes[i - 2].image.sprite = enemyLitConnector;
                        nodes[i - 2].transform.localScale = largeScale;
                    }

                    if(i > 2 && i < nodes.Count + 3) {
                        nodes[i - 3].image.sprite = enemyConnector;
                        nodes[i - 3].transform.localScale = mediumScale;
                    }

                    if(i > 3 && i < nodes.Count + 3) {
                        nodes[i - 4].image.sprite = defaultConnector;
                        nodes[i - 4].transform.localScale = defaultScale;
                    }

                    yield return new WaitForSeconds(delay);
                }
            }
        }

        /// <summary>
        /// Plays flowing animation for nodes and connectors.
        /// </summary>
        public IEnumerator PlayAttackAnimation(CampaignNode startingNode) {
            // Uses the same dot order, timing and band as PlaySpreadAnimation, step for step.
            List<ConnectorNode> nodes = (startingNode == firstNode ? connectorNodes : reverseConnectorNodes);

            int loopCount = 3;
            float delay = 2.0f / (loopCount * nodes.Count);

            Vector3 defaultScale = nodes[0].transform.localScale;
            Vector3 mediumScale = new Vector3(1.2f, 1.2f, 1.0f);
            Vector3 largeScale = new Vector3(1.4f, 1.4f, 1.0f);

            for(int loop = 0; loop < loopCount; loop++) {
                for(int i = 0; i < nodes.Count + 3; i++) {
                    if(i < nodes.Count) {
                        nodes[i].image.sprite = enemyConnector;
                        nodes[i].transform.localScale = mediumScale;
                    }

                    if(i > 0 && i <= nodes.Count) {
                        nodes[i - 1].image.sprite = enemyLitConnector;
                        nodes[i - 1].transform.localScale = largeScale;
                    }

                    if(i > 1 && i <= nodes.Count + 1) {
                        nodes[i - 2].image.sprite = enemyLitConnector;
                        nodes[i - 2].transform.localScale = largeScale;
                    }

                    if(i > 2 && i < nodes.Count + 3) {
                        nodes[i - 3].image.sprite = enemyConnector;
                        nodes[i - 3].transform.localScale = mediumScale;
                    }

                    if(i > 3 && i < nodes.Count + 3) {
                        nodes[i - 4].image.sprite = defaultConnector;
                        nodes[i - 4].transform.localScale = defaultScale;
                    }

                    yield return new WaitForSeconds(delay);
                }
            }
        }

        /// <summary>
        /// Gives every dot one sprite: enemyConnector when both endpoints are Alien, humanConnector
        /// when both are Human, and defaultConnector for any other pair. Scales are left as they
        /// are. It reads both endpoints' nodeData, so Setup must have run.
        /// </summary>
        public void SetSprites() {
            Sprite sprite;

            if(firstNode.nodeData.faction == Faction.Alien && secondNode.nodeData.faction == Faction.Alien) {
                sprite = enemyConnector;
            }
            else if(firstNode.nodeData.faction == Faction.Human && secondNode.nodeData.faction == Faction.Human) {
                sprite = humanConnector;
            }
            else {
                sprite = defaultConnector;
            }

            foreach(ConnectorNode node in connectorNodes) {
                node.image.sprite = sprite;
            }
        }
        #endregion
    }
}
