<html>
<head>
<title>fenvozo administration - About</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>About</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="about">
<div class="error">%error_message%</div>
<p class="release">%release%</p>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
