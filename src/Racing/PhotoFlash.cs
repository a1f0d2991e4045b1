using UnityEngine;

namespace Racing {
} // namespace Racing
