syvevia.app = function () { return "app"; };
