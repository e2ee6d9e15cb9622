var syvevia = {};
